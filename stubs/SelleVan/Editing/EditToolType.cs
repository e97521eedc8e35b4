// Stand-in for the editing engine's EditToolType: the editing tool in use over the preview.

namespace SelleVan.Editing
{
    public enum EditToolType
    {
        None,
        SplitVideo,
        AudioEffect,
        TextAnimation,
    }
}
