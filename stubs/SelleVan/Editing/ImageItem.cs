// Stand-in for the editing engine's ImageItem: a picture on a track, with its pixel size, aspect ratio and orientation (degrees).

using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public class ImageItem : MediaItem
    {
        public ImageItem()
        {
            ItemType = SelleVan.Movie.Interface.ItemType.Image;
        }

        /// <summary>
        /// The picture of the asset at startTime, duration frames long; a picture of unknown length
        /// gets the configured picture length (AssetConfiguration.PictureDuration, seconds).
        /// </summary>
        public ImageItem(AssetId assetId, long startTime, long duration, double frameRate)
            : this()
        {
            if (duration <= 0)
            {
                duration = (long)System.Math.Round(SelleVan.AssetsManager.AssetConfiguration.PictureDuration * frameRate);
            }
            AssetID = assetId;
            AssetType = assetId == null ? AssetType.Image : assetId.Type;
            StartTime = startTime;
            Duration = duration;
            FrameRate = frameRate;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public AspectRatio AspectRatio { get; set; }

        /// <summary>
        /// The picture's rotation from its file: 0, 90, 180 or 270.
        /// </summary>
        public int Orientation { get; set; }
    }
}
