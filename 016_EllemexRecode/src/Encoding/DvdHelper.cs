using System.Linq;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// Brings a title down to the number of streams the target allows: the chosen streams beyond
    /// the limit are unchosen, the first ones stay.
    /// </summary>
    public static class DvdHelper
    {
        public static void RemoveSubtitlesAutomatically(IStreamContainer title, int maxSubtitles)
        {
            foreach (ISubtitleStream stream in title.SubtitleStreams.Where(s => s.Enabled).Skip(maxSubtitles).ToList())
            {
                stream.Enabled = false;
            }
        }

        public static void RemoveAudiostreamsAutomatically(IStreamContainer title, int maxAudioStreams)
        {
            foreach (IAudioStream stream in title.AudioStreams.Where(s => s.Enabled).Skip(maxAudioStreams).ToList())
            {
                stream.Enabled = false;
            }
        }
    }
}
