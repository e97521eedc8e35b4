// Stand-in for the editing engine's PlayerControl: the window a media preview draws into (its native handle and size,
// and the presenter that hands it frames while playing).

using System;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public class PlayerControl
    {
        public IntPtr Handle { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// The presenter of the frames being played; null while nothing plays.
        /// </summary>
        public PresentHelper PresentHelper { get; set; }

        /// <summary>
        /// Raised when the shown frame is out of date and the window must be repainted.
        /// </summary>
        public event EventHandler VideoImageInvalidated;

        public void InvalidateVideoImage()
        {
            EventHandler handler = VideoImageInvalidated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
