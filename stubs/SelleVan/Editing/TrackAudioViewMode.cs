// Stand-in for the editing engine's TrackAudioViewMode: what an audio track row draws.

namespace SelleVan.Editing
{
    public enum TrackAudioViewMode
    {
        Nothing,
        Waveform,
        AudioEnvelope,
    }
}
