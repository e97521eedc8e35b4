// Stand-in for the editing engine's SkinChangedEventArgs: the application skin changed.

using System;

namespace SelleVan.Editing
{
    public class SkinChangedEventArgs : EventArgs
    {
        public SkinChangedEventArgs(bool isDarkMode)
        {
            IsDarkMode = isDarkMode;
        }

        public bool IsDarkMode { get; private set; }
    }
}
