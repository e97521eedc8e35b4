// Stand-in for the editing engine's SkinChangedEventArgs: the application skin changed (nothing here publishes it: IsDarkMode stays false).

using System;

namespace SelleVan.Editing
{
    public class SkinChangedEventArgs : EventArgs
    {
        public bool IsDarkMode { get; private set; }
    }
}
