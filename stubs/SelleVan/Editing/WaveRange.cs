// Stand-in for the editing engine's WaveRange: the lowest and highest sample of one column of an audio waveform.

namespace SelleVan.Editing
{
    public struct WaveRange
    {
        public short MinValue;

        public short MaxValue;
    }
}
