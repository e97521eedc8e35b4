// Stand-in for the asset manager's SubClip: a part of a video or audio file (from mark in to mark out) kept as its own asset.

using SelleVan.Assets.Interface;

namespace SelleVan.AssetsManager
{
    public class SubClip : Asset
    {
        private LabelType _label2;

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

        public long MarkIn { get; set; }

        public long MarkOut { get; set; }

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
