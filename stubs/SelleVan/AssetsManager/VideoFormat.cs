// Stand-in for the asset manager's video format record: picture size, display ratio and stream format of a video file, as its media-info reader stored them.

using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public class VideoFormat
    {
        public int Width { get; private set; }

        public int Height { get; private set; }

        public AspectRatio AspectRatio { get; private set; }

        public VideoStreamFormat StreamFormat { get; private set; }
    }
}
