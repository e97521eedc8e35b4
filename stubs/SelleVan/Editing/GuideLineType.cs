// Stand-in for the editing engine's GuideLineType: horizontal or vertical preview guide line.

namespace SelleVan.Editing
{
    public enum GuideLineType
    {
        HORIZONTAL,
        HorGuideLine,
        Horizontal,
        VERTICAL,
        Vertical,
    }
}
