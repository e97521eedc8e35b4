// Stand-in for the editing engine's GuideLineType: horizontal or vertical preview guide line.

namespace SelleVan.Editing
{
    public enum GuideLineType
    {
        Horizontal,
        Vertical,
        // The other names the preview uses for the two lines.
        HORIZONTAL = Horizontal,
        HorGuideLine = Horizontal,
        VERTICAL = Vertical,
    }
}
