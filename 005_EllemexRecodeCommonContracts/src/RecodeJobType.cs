namespace Ellemex.Recode.CommonContracts
{
    /// <summary>
    /// What a job does: convert a video or audio file, or copy a DVD or BD/AVCHD disc.
    /// </summary>
    public enum RecodeJobType
    {
        Unknown = 0,
        VideoFileTranscodingJob,
        AudioFileTranscodingJob,
        DiscRippingJob,
        BDRippingJob,
    }
}
