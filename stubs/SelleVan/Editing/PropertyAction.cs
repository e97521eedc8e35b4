// Stand-in for the editing engine's PropertyAction: what the property panel is asked to do.

namespace SelleVan.Editing
{
    public enum PropertyAction
    {
        Select,
        Update,
        RefreshProperty,
        RefreshSelectedStatus,
        PropertyActionAdd,
        ExpandPropertyTree,
        ExpandSpecificItem,
    }
}
