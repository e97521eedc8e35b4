/*
 * Selection layers; the aliases share values, and MainEffect is pinned to 3.
 */
namespace SelleVan.EditingUI
{
    public enum SelectedLayer
    {
        VisualItem,
        SubEffect,
        Keyframe,

        MainTimeline = VisualItem,

        MainEffect = 3,

        Effect = MainEffect,
    }
}
