// Stand-in for the editing engine's AVFileItem: a clip of a video or audio file on a track, with the stream of the file it plays; with no media engine to read a file's length, a source whose length is unknown is taken as 10 seconds long.

namespace SelleVan.Editing
{
    public class AVFileItem : MediaItem
    {
        private int _streamIndex;

        /// <summary>
        /// The length (seconds) taken for a source whose length is unknown.
        /// </summary>
        internal const int DefaultSourceSeconds = 10;

        /// <summary>
        /// The source's frames at the frame rate: its stream length, or the default when that is unknown.
        /// </summary>
        internal static long SourceFrames(long streamDuration, double frameRate)
        {
            if (frameRate <= 0)
            {
                return 0;
            }
            return streamDuration > 0 ? SelleVan.Common.RefTime.DurationToFrameCount(streamDuration, frameRate) : (long)System.Math.Round(DefaultSourceSeconds * frameRate);
        }

        public int StreamIndex
        {
            get { return _streamIndex; }
            set
            {
                if (_streamIndex != value)
                {
                    _streamIndex = value;
                    NotifyPropertyChanged("StreamIndex");
                }
            }
        }
    }
}
