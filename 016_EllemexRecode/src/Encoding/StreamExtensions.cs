using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// Helpers on the items of a media source: numbering of streams, counts of chosen streams and
    /// the audio settings taken from a profile.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Numbers the items in order (Index 0, 1, 2, ...).
        /// </summary>
        public static void ReindexStreams(this IEnumerable<IItem> items)
        {
            int index = 0;
            foreach (IItem item in items)
            {
                item.Index = index++;
            }
        }

        public static int SelectedSubtitles(this IStreamContainer title)
        {
            return title == null ? 0 : title.SubtitleStreams.Count(s => s.Enabled);
        }

        public static int SelectedAudioTracks(this IStreamContainer title)
        {
            return title == null ? 0 : title.AudioStreams.Count(s => s.Enabled);
        }

        /// <summary>
        /// Gives every audio stream of the source the profile's audio settings.
        /// </summary>
        public static void SetDefaultAudioAttributes(this IMediaSource mediaSource, RecodeBaseProfile profile, bool hasEncoder)
        {
            if (mediaSource == null || profile == null)
            {
                return;
            }
            foreach (IAudioStreamWithProfile stream in mediaSource.Descendants().OfType<IAudioStreamWithProfile>())
            {
                if (stream.AudioAttributes == null)
                {
                    stream.AudioAttributes = new ProfileAudioAttributes();
                }
                stream.AudioAttributes.CopyFrom(profile.Audio);
            }
        }
    }
}
