// Stand-in for the editing engine's EditingDialogShowedEventArgs: which dialog was shown or closed.

using System;
using System.Windows;

namespace SelleVan.Editing
{
    public class EditingDialogShowedEventArgs : EventArgs
    {
        public EditingDialogShowedEventArgs(Window dialog, bool isClosed)
        {
            Dialog = dialog;
            IsClosed = isClosed;
        }

        public Window Dialog { get; private set; }

        public bool IsClosed { get; private set; }
    }
}
