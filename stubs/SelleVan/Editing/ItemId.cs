// Stand-in for the editing engine's ItemId: the identity of a timeline item.

namespace SelleVan.Editing
{
    public class ItemId
    {
    }
}
