// Stand-in for the asset manager's VideoFile: a video file asset with its picture size and stream format (no media-info reader here: they stay unknown).

using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public class VideoFile : AVFile
    {
        public VideoFile()
        {
        }

        public VideoFile(AssetId assetId, string fullName)
            : base(assetId, fullName, MediaTypes.Video)
        {
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public long VideoStreamDuration { get; set; }

        public VideoFormat VideoFormat { get; set; }
    }
}
