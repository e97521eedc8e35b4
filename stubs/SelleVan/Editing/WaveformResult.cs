// Stand-in for the editing engine's WaveformResult: the waveform of a clip as far as it has been read (columns up to EndSample).

namespace SelleVan.Editing
{
    public class WaveformResult
    {
        public WaveformResult(WaveRange[] entireSampleValues, int endSample)
        {
            EntireSampleValues = entireSampleValues;
            EndSample = endSample;
        }

        public WaveRange[] EntireSampleValues { get; private set; }

        public int EndSample { get; private set; }

        /// <summary>
        /// The request this result answers.
        /// </summary>
        public WaveformRequestUnit WaveformRequestUnit { get; set; }
    }
}
