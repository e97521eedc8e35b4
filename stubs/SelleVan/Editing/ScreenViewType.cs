// Stand-in for the editing engine's ScreenViewType: the screen shape of a movie.

namespace SelleVan.Editing
{
    public enum ScreenViewType
    {
        Normal,
        Wide,
        Portrait,
        Vertical,
        STANDARD,
        WIDE,
        PORTARIT,
        V4x3,
        V16x9,
        ModeDefaultScreen,
        ModeWideScreen,
        ModePortraitScreen,
        astvStandard,
        astvWide,
        astvPortrait,
    }
}
