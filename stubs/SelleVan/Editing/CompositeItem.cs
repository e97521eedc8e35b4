// Stand-in for the editing engine's CompositeItem: a group of items shown as one (PiP, title group).

namespace SelleVan.Editing
{
    public class CompositeItem : SourceItem
    {
    }
}
