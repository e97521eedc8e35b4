// Stand-in for the analytics library's session start data: keeps the ids and application details set on it.
namespace NeGA
{
    public class StartupInfo
    {
        public string TrackingId { get; set; }
        public string ClientId { get; set; }
        public string Domain { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public int OneSessionCount { get; set; }
        public string Solution { get; set; }
    }
}
