// Stand-in for the editing engine's EditingLoadedEvent: raised when a movie finished loading.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class EditingLoadedEvent : CompositeWpfEvent<EditingLoadedEventArgs>
    {
    }
}
