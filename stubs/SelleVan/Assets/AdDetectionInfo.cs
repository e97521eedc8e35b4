// Stand-in for the asset library's AdDetectionInfo: a detected range of a clip (start and length in frames) and whether it is a commercial.

namespace SelleVan.Assets.Interface
{
    public class AdDetectionInfo
    {
        public AdDetectionInfo(long startTime, long duration, bool isAd)
        {
            StartTime = startTime;
            Duration = duration;
            IsAd = isAd;
        }

        public long StartTime { get; private set; }

        public long Duration { get; set; }

        public bool IsAd { get; private set; }
    }
}
