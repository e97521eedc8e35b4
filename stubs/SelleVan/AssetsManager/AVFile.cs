// Stand-in for the asset manager's AVFile: a video or audio file asset, its whole clip and the sub-clips cut from it.

using System.Collections.ObjectModel;
using SelleVan.Assets.Interface;

namespace SelleVan.AssetsManager
{
    public class AVFile : FileAsset
    {
        private readonly ObservableCollection<SubClip> _subClips = new ObservableCollection<SubClip>();
        private SubClip _innerClip;
        public AVFile(AssetId assetId, string fullName, MediaTypes mediaType)
            : base(assetId, fullName, mediaType)
        {
        }

        public ObservableCollection<SubClip> ReadOnlySubClips
        {
            get { return _subClips; }
        }

        /// <summary>
        /// The whole file as one clip; its marks are the file's trim, kept by its media asset.
        /// </summary>
        public SubClip InnerClip
        {
            get { return _innerClip ?? (_innerClip = new SubClip(this, AssetID.MediaAsset)); }
        }

        /// <summary>
        /// Keeps the part from start to stop as a sub-clip; an empty part is not kept.
        /// </summary>
        public SubClip AddSubClip(long start, long stop)
        {
            if (stop <= start)
            {
                return null;
            }
            SubClip clip = new SubClip(this, start, stop);
            _subClips.Add(clip);
            return clip;
        }

        public void RemoveSubClip(SubClip subClip)
        {
            _subClips.Remove(subClip);
        }

        public void RemoveAllSubClips()
        {
            _subClips.Clear();
        }
    }
}
