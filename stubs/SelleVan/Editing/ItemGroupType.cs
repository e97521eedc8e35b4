// Stand-in for the editing engine's ItemGroupType: the group an item belongs to.

namespace SelleVan.Editing
{
    public enum ItemGroupType
    {
        Associated,
        BackgroundGroup,
        ChapterTitles,
        ChromaClip,
        Copy,
        Frame,
        Group,
        Left,
        MovieDirector,
        MovieTheme,
        None,
        PIG,
        PiP,
        PictureInPicture,
        Picture_in_Picture,
        Pip,
        Soundtrack,
        Theme,
        Transition,
        GT_VIDEO,
    }
}
