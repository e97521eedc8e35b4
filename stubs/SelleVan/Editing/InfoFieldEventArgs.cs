// Stand-in for the editing engine's InfoFieldEventArgs: what the info field is asked to do with which message.

using System;

namespace SelleVan.Editing
{
    public class InfoFieldEventArgs : EventArgs
    {
        public InfoFieldEventArgs(InfoFieldAction action, TipMessage message)
        {
            Action = action;
            Message = message;
        }

        public InfoFieldAction Action { get; private set; }

        public TipMessage Message { get; private set; }
    }
}
