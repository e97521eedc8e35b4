// Stand-in for the movie wizard's ThemeLayerType: what Timeline.GetFirstNonEmptyVideoTrackIndex answers when no video track can take a theme (negative, so never a track index).

namespace SelleVan.Movie.Interface
{
    public enum ThemeLayerType
    {
        NoScene = -1,
        TextOrGraphics = -2,
        MessyBlank = -3,
    }
}
