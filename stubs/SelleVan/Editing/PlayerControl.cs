// Stand-in for the editing engine's PlayerControl: the window a media preview draws into (its native handle and size).

using System;

namespace SelleVan.Editing
{
    public class PlayerControl
    {
        public IntPtr Handle { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
