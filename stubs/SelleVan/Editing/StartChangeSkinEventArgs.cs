// Stand-in for the editing engine's StartChangeSkinEventArgs: the application skin is about to change (to dark or back).

using System;

namespace SelleVan.Editing
{
    public class StartChangeSkinEventArgs : EventArgs
    {
        public StartChangeSkinEventArgs(bool isDarkMode)
        {
            IsDarkMode = isDarkMode;
        }

        public bool IsDarkMode { get; private set; }
    }
}
