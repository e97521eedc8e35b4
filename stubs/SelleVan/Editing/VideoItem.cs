// Stand-in for the editing engine's VideoItem: a video clip on a track.

using SelleVan.Assets.Interface;

namespace SelleVan.Editing
{
    public class VideoItem : AVFileItem
    {
        public VideoItem()
        {
            ItemType = SelleVan.Movie.Interface.ItemType.Video;
        }

        /// <summary>
        /// A clip of the asset at startTime showing the source between the left and right offsets
        /// (frames); its length is what the offsets leave of the source's video.
        /// </summary>
        public VideoItem(AssetId assetId, long startTime, double frameRate, long leftOffset, long rightOffset)
            : this()
        {
            AssetID = assetId;
            AssetType = AssetType.Video;
            StartTime = startTime;
            FrameRate = frameRate;
            LeftOffset = leftOffset;
            RightOffset = rightOffset;
            long sourceFrames = SourceFrames(assetId == null || assetId.MediaAsset == null ? 0 : assetId.MediaAsset.VideoStreamDuration, frameRate);
            Duration = System.Math.Max(0, sourceFrames - leftOffset - rightOffset);
        }

        public int Rotation { get; set; }

        /// <summary>Aspect ratio of the source picture as the clip was added (0 when unknown).</summary>
        public double OriginalAR { get; set; }

        /// <summary>Grabs the frame under the clip start at the given size; there is no decoder here, so none is grabbed (null).</summary>
        public System.Windows.Media.Imaging.BitmapFrame GrabThumbnailDirectly(int width, int height)
        {
            return null;
        }
    }
}
