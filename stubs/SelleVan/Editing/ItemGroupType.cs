// Stand-in for the editing engine's ItemGroupType: the group an item belongs to.

namespace SelleVan.Editing
{
    /// <summary>
    /// An item in no group is None, the value an item starts with; the other names the editor gives
    /// the picture-in-picture and theme groups are aliases.
    /// </summary>
    public enum ItemGroupType
    {
        None,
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
        PIG,
        PiP,
        Soundtrack,
        Transition,
        GT_VIDEO,
        Pip = PiP,
        PictureInPicture = PiP,
        Picture_in_Picture = PiP,
        Theme = MovieTheme,
    }
}
