// Stand-in for the editing engine's EditingStatusChangedEvent: raised when the editing status changes.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class EditingStatusChangedEvent : CompositeWpfEvent<EditingStatusChangedEventArgs>
    {
    }
}
