// Stand-in for the asset manager's video format record: picture size, display ratio and stream format of a video file, as its media-info reader stored them.

using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public class VideoFormat
    {
        public VideoFormat()
        {
            StreamFormat = new VideoStreamFormat();
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public AspectRatio AspectRatio { get; set; }

        public VideoStreamFormat StreamFormat { get; set; }
    }
}
