using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// The encoder of a DVD-Video target.
    /// </summary>
    public class PttDvdEncoder : PttEncoder
    {
        public PttDvdEncoder(RecodeBaseProfile baseProfile)
            : base(baseProfile, "NMT.ProfileType.DVDVideo")
        {
        }
    }
}
