// Stand-in for the editing engine's AudioTrack: a music, sound or narration track.

namespace SelleVan.Editing
{
    public class AudioTrack : Track
    {
    }
}
