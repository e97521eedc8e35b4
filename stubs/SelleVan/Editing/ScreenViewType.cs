// Stand-in for the editing engine's ScreenViewType: the screen shape of a movie.

namespace SelleVan.Editing
{
    /// <summary>
    /// Three shapes: standard (4:3), wide (16:9) and portrait; the other names the editor gives
    /// them are aliases.
    /// </summary>
    public enum ScreenViewType
    {
        Normal,
        Wide,
        Portrait,
        STANDARD = Normal,
        V4x3 = Normal,
        ModeDefaultScreen = Normal,
        astvStandard = Normal,
        WIDE = Wide,
        V16x9 = Wide,
        ModeWideScreen = Wide,
        astvWide = Wide,
        Vertical = Portrait,
        PORTARIT = Portrait,
        ModePortraitScreen = Portrait,
        astvPortrait = Portrait,
    }
}
