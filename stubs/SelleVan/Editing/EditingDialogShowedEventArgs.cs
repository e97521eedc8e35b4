// Stand-in for the editing engine's EditingDialogShowedEventArgs: a dialog was shown (no listener reads which).

using System;
using System.Windows;

namespace SelleVan.Editing
{
    public class EditingDialogShowedEventArgs : EventArgs
    {
        public EditingDialogShowedEventArgs(Window dialog, bool isClosed)
        {
        }
    }
}
