// Stand-in for the editing engine's AudioWaveFetcher: reads the waveform of an audio stream piece by piece; there is no audio decoder in this build, so a request reports no points read.

using System.ComponentModel;

namespace SelleVan.Editing
{
    public class AudioWaveFetcher
    {
        public AudioWaveFetcher(string sourcePath, int audioStreamId, long mediaDuration)
        {
        }

        /// <summary>
        /// Reports the points read so far (UserState: the WaveRange array) and how many (ProgressPercentage).
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Asks for pointCount points over the range; without a decoder none are read, which is
        /// reported at once.
        /// </summary>
        public void GetWaveformAsync(long startTime, long duration, double pointCount)
        {
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, new ProgressChangedEventArgs(0, new WaveRange[0]));
            }
        }

        /// <summary>
        /// Each request is answered at once: nothing is left to cancel.
        /// </summary>
        public void CancelOperation()
        {
        }
    }
}
