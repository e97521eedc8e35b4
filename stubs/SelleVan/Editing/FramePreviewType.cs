// Stand-in for the editing engine's FramePreviewType: which frame preview is meant (one frame, or the left or right one of a pair).

namespace SelleVan.Editing
{
    public enum FramePreviewType
    {
        Single,
        LeftFrame,
        RightFrame,
    }
}
