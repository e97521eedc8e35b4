// Stand-in for the editing engine's StartChangeSkinEventArgs: the application skin is about to change (to dark or back; no listener reads which).

using System;

namespace SelleVan.Editing
{
    public class StartChangeSkinEventArgs : EventArgs
    {
        public StartChangeSkinEventArgs(bool isDarkMode)
        {
        }
    }
}
