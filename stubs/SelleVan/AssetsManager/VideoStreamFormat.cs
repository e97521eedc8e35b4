// Stand-in for the asset manager's stream format of a video file: the codec/container name the media-info reader found, shown as is.

namespace SelleVan.AssetsManager
{
    public class VideoStreamFormat
    {
        public string DisplayString { get; private set; }

        public override string ToString()
        {
            return DisplayString ?? string.Empty;
        }
    }
}
