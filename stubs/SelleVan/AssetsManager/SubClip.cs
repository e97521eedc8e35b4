// Stand-in for the asset manager's SubClip: a part of a video or audio file (from mark in to mark out) kept as its own asset.

using SelleVan.Assets.Interface;

namespace SelleVan.AssetsManager
{
    public class SubClip : Asset
    {
        private LabelType _label2;
        private long _markIn;
        private long _markOut;
        private readonly IMediaAsset _mediaAsset;

        public SubClip(FileAsset fileAsset, long markIn, long markOut)
        {
            FileAsset = fileAsset;
            MarkIn = markIn;
            MarkOut = markOut;
            AssetID = fileAsset.AssetID;
            Name = fileAsset.Name;
            MediaType = fileAsset.MediaType;
        }

        /// <summary>
        /// The whole file as a clip: its marks are kept by the file's media asset.
        /// </summary>
        internal SubClip(FileAsset fileAsset, IMediaAsset mediaAsset)
            : this(fileAsset, 0, 0)
        {
            _mediaAsset = mediaAsset;
        }

        public FileAsset FileAsset { get; private set; }

        public long MarkIn
        {
            get { return _mediaAsset != null ? _mediaAsset.MarkIn : _markIn; }
            set
            {
                if (_mediaAsset != null)
                {
                    _mediaAsset.MarkIn = value;
                }
                else
                {
                    _markIn = value;
                }
                NotifyPropertyChanged("MarkIn");
            }
        }

        public long MarkOut
        {
            get { return _mediaAsset != null ? _mediaAsset.MarkOut : _markOut; }
            set
            {
                if (_mediaAsset != null)
                {
                    _mediaAsset.MarkOut = value;
                }
                else
                {
                    _markOut = value;
                }
                NotifyPropertyChanged("MarkOut");
            }
        }

        public long Duration
        {
            get { return MarkOut - MarkIn; }
        }

        public LabelType Label2
        {
            get { return _label2; }
            set
            {
                if (_label2 != value)
                {
                    _label2 = value;
                    NotifyPropertyChanged("Label2");
                }
            }
        }
    }
}
