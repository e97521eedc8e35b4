using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Encoding.PTT
{
    /// <summary>
    /// The transcoder's profile type ids of the MP4 encoders.
    /// </summary>
    public static class NDGuids
    {
        public const string Mp4Avc = "NMT.ProfileType.Mp4.Avc";
        public const string Mp4Part2 = "NMT.ProfileType.Mp4.Mpeg4";

        /// <summary>
        /// The profile type for MP4 with the video encoding: AVC or MPEG-4 part 2 (any other
        /// encoding keeps the profile's own type: empty).
        /// </summary>
        public static string GetMp4GUID(VideoEncoding encoding, RecodeBaseProfile baseProfile)
        {
            switch (encoding)
            {
                case VideoEncoding.H_264:
                    return Mp4Avc;
                case VideoEncoding.Mpeg4:
                    return Mp4Part2;
                default:
                    return string.Empty;
            }
        }
    }
}
