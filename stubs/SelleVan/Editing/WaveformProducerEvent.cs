// Stand-in for the editing engine's WaveformProducerEvent: what the waveform producer reports.

namespace SelleVan.Editing
{
    public enum WaveformProducerEvent
    {
        TaskFinishedEvent,
    }
}
