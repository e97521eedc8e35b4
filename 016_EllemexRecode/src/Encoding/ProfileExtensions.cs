using System.Collections.Generic;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// Audio profile rules: which formats are passed through unchanged and when a passthrough can
    /// be kept.
    /// </summary>
    public static class ProfileExtensions
    {
        /// <summary>
        /// Formats copied from the source without encoding.
        /// </summary>
        public static readonly List<AudioEncoding> PassThroughFormats = new List<AudioEncoding>
        {
            AudioEncoding.SelectedAudio,
            AudioEncoding.HDAudio,
            AudioEncoding.Ac3,
        };

        /// <summary>
        /// A passthrough format is kept only when the source stream has that format (or any format
        /// for "selected audio"); otherwise the profile falls back to the master profile's first
        /// other allowed format.
        /// </summary>
        public static void ValidateAudioPassthroughCodec(IAudioEncoder audioEncoder, RecodeBaseProfile masterProfile, ProfileAudioAttributes audioAttributes, IAudioStream audioStream)
        {
            AudioEncoding format = audioAttributes.AudioFormatID.ID;
            if (!PassThroughFormats.Contains(format) || format == AudioEncoding.SelectedAudio || audioStream == null)
            {
                return;
            }
            if (audioStream.Format == format)
            {
                return;
            }
            if (masterProfile != null)
            {
                foreach (AudioEncoding allowed in masterProfile.Audio.AudioFormatID.SupportedIDs)
                {
                    if (!PassThroughFormats.Contains(allowed))
                    {
                        audioAttributes.AudioFormatID.ID = allowed;
                        return;
                    }
                }
            }
        }
    }
}
