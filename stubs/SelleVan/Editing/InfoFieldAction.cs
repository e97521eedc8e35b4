// Stand-in for the editing engine's InfoFieldAction: what the info field is asked to do.

namespace SelleVan.Editing
{
    public enum InfoFieldAction
    {
        Add,
        AddString,
        ClearAll,
        Display,
        Hide,
        HideTip,
        Remove,
        Show,
        ShowTip,
        AddRows,
        Clear,
    }
}
