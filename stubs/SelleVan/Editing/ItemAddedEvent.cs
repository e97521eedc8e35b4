// Stand-in for the editing engine's ItemAddedEvent: raised when items were added to a movie.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class ItemAddedEvent : CompositeWpfEvent<ItemAddedEventArgs>
    {
    }
}
