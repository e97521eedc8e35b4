/*
 * A file-type encoder that reports the audio stream count given at construction as its maximum,
 * instead of the base's single stream.
 */
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// The encoder of a file target.
    /// </summary>
    public class PttFileEncoder : PttEncoder
    {
        private readonly int _audioStreamCount;

        public PttFileEncoder(RecodeBaseProfile baseProfile, int audioStreamCount)
            : base(baseProfile, "NMT.ProfileType.File")
        {
            _audioStreamCount = audioStreamCount;
        }

        public override int MaxAudioStreamsSupported
        {
            get { return _audioStreamCount; }
        }
    }
}
