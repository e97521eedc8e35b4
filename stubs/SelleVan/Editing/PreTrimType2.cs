// Stand-in for the editing engine's PreTrimType2: which streams of a clip a pre-trim cuts.

namespace SelleVan.Editing
{
    public enum PreTrimType2
    {
        Video,
        Audio,
        All,
    }
}
