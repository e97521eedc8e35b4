// Stand-in for the editing engine's TrackVideoViewMode: what a video track row draws.

namespace SelleVan.Editing
{
    public enum TrackVideoViewMode
    {
        Nothing,
        Thumbnail,
        FilmStrip,
        FirstAndLast,
    }
}
