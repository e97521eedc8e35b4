// Stand-in for the AI service client's ProgressSection: bytes done of a transfer.

namespace EllemexRestfulAPI.NET.AI.Executer
{
    public class ProgressSection
    {
        public long TotalBytes { get; set; }

        public long CompletedBytes { get; set; }
    }
}
