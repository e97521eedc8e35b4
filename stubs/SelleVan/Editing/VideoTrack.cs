// Stand-in for the editing engine's VideoTrack: a video track with the audio track that belongs to it.

namespace SelleVan.Editing
{
    public class VideoTrack : Track
    {
        private AudioTrack _audioTrack;

        /// <summary>
        /// A video track takes the visual kinds: videos, pictures, slide shows and titles.
        /// </summary>
        public VideoTrack()
        {
            SupportedItemAssetTypes = SelleVan.Assets.Interface.AssetType.Video | SelleVan.Assets.Interface.AssetType.Image | SelleVan.Assets.Interface.AssetType.PVVideo
                | SelleVan.Assets.Interface.AssetType.PVImageDir | SelleVan.Assets.Interface.AssetType.SlideShow | SelleVan.Assets.Interface.AssetType.Title;
        }

        /// <summary>
        /// How the track's clips are drawn (thumbnails, film strip, ...).
        /// </summary>
        public TrackVideoViewMode ViewMode { get; set; }

        /// <summary>
        /// Every picture of the track gets the length (frames); the items after a changed picture
        /// move with its end.
        /// </summary>
        public void SetDurationForAllImage(long duration)
        {
            long shift = 0;
            foreach (VisualItem item in System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(Items, i => i.StartTime)))
            {
                item.StartTime += shift;
                if (item is ImageItem)
                {
                    shift += duration - item.Duration;
                    item.Duration = duration;
                }
            }
        }

        public AudioTrack AudioTrack
        {
            get { return _audioTrack; }
            set
            {
                _audioTrack = value;
                if (_audioTrack != null)
                {
                    _audioTrack.Parent = this;
                }
            }
        }
    }
}
