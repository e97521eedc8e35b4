// Stand-in for the editing engine's MovieMode: the editing mode of a movie (the editor names the same mode under several names).

namespace SelleVan.Movie.Interface
{
    public enum MovieMode
    {
        Easy,
        EasyMode = Easy,
        movieModeExpress = Easy,
        Expert,
        AdvanceMode = Expert,
        movieModeAdvance = Expert,
        Standard,
        Manual,
        PowerMode,
        SlideShowMode,
        StoryBoard,
        Storyteller,
        ClipMode,
    }
}
