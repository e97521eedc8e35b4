// Stand-in for the editing engine's AudioWaveFetcher: reads the waveform of an audio stream piece by piece; there is no audio decoder in this build, so a request reports no points read.

using System.ComponentModel;

namespace SelleVan.Editing
{
    public class AudioWaveFetcher
    {
        private bool _cancelled;

        public AudioWaveFetcher(string sourcePath, int audioStreamId, long mediaDuration)
        {
            SourcePath = sourcePath;
            AudioStreamId = audioStreamId;
            MediaDuration = mediaDuration;
        }

        public string SourcePath { get; private set; }

        public int AudioStreamId { get; private set; }

        public long MediaDuration { get; private set; }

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
            _cancelled = false;
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null && !_cancelled)
            {
                handler(this, new ProgressChangedEventArgs(0, new WaveRange[0]));
            }
        }

        public void CancelOperation()
        {
            _cancelled = true;
        }
    }
}
