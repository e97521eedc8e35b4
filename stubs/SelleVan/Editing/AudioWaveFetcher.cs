// Stand-in for the editing engine's AudioWaveFetcher: reads an audio file's waveform (no decoder here: it reports none).

namespace SelleVan.Editing
{
    public class AudioWaveFetcher
    {
    }
}
