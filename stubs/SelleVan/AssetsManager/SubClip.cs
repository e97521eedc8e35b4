// Stand-in for the asset manager's SubClip: a part of a video or audio file (from mark in to mark out) kept as its own asset.

using SelleVan.Assets.Interface;

namespace SelleVan.AssetsManager
{
    public class SubClip : Asset
    {
        private LabelType _label2;
        private long _markIn;
        private long _markOut;

        public SubClip(FileAsset fileAsset, long markIn, long markOut)
        {
            FileAsset = fileAsset;
            MarkIn = markIn;
            MarkOut = markOut;
            AssetID = fileAsset.AssetID;
            Name = fileAsset.Name;
            MediaType = fileAsset.MediaType;
        }

        public FileAsset FileAsset { get; private set; }

        public long MarkIn
        {
            get { return _markIn; }
            set
            {
                _markIn = value;
                NotifyPropertyChanged("MarkIn");
            }
        }

        public long MarkOut
        {
            get { return _markOut; }
            set
            {
                _markOut = value;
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
