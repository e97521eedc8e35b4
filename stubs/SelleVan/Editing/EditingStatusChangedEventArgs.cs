// Stand-in for the editing engine's EditingStatusChangedEventArgs: the editing status went from one value to another.

using System;

namespace SelleVan.Editing
{
    public class EditingStatusChangedEventArgs : EventArgs
    {
        public EditingStatusChangedEventArgs(EditingStatus oldStatus, EditingStatus newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }

        public EditingStatus OldStatus { get; private set; }

        public EditingStatus NewStatus { get; private set; }
    }
}
