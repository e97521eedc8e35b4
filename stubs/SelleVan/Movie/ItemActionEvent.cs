// Stand-in for the movie model's ItemActionEvent: raised when something is done to an item (selected, shown in a preview, ...).

using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.Movie.Interface
{
    public class ItemActionEvent : CompositeWpfEvent<ItemActionEventArgs>
    {
    }
}
