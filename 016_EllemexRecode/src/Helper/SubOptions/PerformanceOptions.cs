namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The processors the transcoding may use, one bit a processor (0: not set yet).
    /// </summary>
    public class PerformanceOptions
    {
        public long ProcessorAffinityMask;
    }
}
