// Stand-in for the editing engine's InfoFieldEventArgs: the info field is asked to show or hide a message (no listener reads which).

using System;

namespace SelleVan.Editing
{
    public class InfoFieldEventArgs : EventArgs
    {
        public InfoFieldEventArgs(InfoFieldAction action, TipMessage message)
        {
        }
    }
}
