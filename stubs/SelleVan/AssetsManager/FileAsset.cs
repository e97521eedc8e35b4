// Stand-in for the asset manager's FileAsset: an asset backed by a file on disk; it reads the file's size and dates and can be pointed at a moved file.

using System;
using System.IO;
using SelleVan.Assets.Interface;

namespace SelleVan.AssetsManager
{
    public class FileAsset : Asset
    {
        private string _fullName;
        private LabelType _label2;

        public FileAsset(AssetId assetId, string fullName, MediaTypes mediaType)
            : base(assetId, Path.GetFileName(fullName), mediaType)
        {
            _fullName = fullName;
            ImportTime = DateTime.Now;
        }

        public string FullName
        {
            get { return _fullName; }
            set
            {
                _fullName = value;
                NotifyPropertyChanged("FullName");
            }
        }

        public long Duration { get; set; }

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

        public bool IsSourceFileExist
        {
            get { return !string.IsNullOrEmpty(_fullName) && File.Exists(_fullName); }
        }

        public long Size
        {
            get { return IsSourceFileExist ? new FileInfo(_fullName).Length : 0; }
        }

        public DateTime CreationTime
        {
            get { return IsSourceFileExist ? File.GetCreationTime(_fullName) : DateTime.MinValue; }
        }

        public DateTime LastWriteTime
        {
            get { return IsSourceFileExist ? File.GetLastWriteTime(_fullName) : DateTime.MinValue; }
        }

        public DateTime ImportTime { get; private set; }

        /// <summary>
        /// Tells the views the file may have changed (moved, deleted, rewritten).
        /// </summary>
        public void OnFileChanged()
        {
            NotifyPropertyChanged("IsSourceFileExist");
            NotifyPropertyChanged("Size");
            NotifyPropertyChanged("LastWriteTime");
        }

        /// <summary>
        /// Points the asset at the file's new place.
        /// </summary>
        public void ReLinkSourceFile(string fullName)
        {
            _fullName = fullName;
            Name = Path.GetFileName(fullName);
            NotifyPropertyChanged("FullName");
            OnFileChanged();
        }
    }
}
