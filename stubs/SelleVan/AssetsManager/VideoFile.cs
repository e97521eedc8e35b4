// Stand-in for the asset manager's VideoFile: a video file asset with its picture size and stream format (no media-info reader here: they stay unknown).

using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public class VideoFile : AVFile
    {
        public VideoFile(AssetId assetId, string fullName)
            : base(assetId, fullName, MediaTypes.Video)
        {
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public long VideoStreamDuration { get; private set; }

        public VideoFormat VideoFormat { get; private set; }
    }
}
