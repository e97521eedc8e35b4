// Stand-in for the editing engine's EditingDialogShowedEvent: raised when an editing dialog was shown.

using System;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public class EditingDialogShowedEvent : CompositeWpfEvent<EditingDialogShowedEventArgs>
    {
    }
}
