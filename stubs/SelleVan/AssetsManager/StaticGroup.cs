// Stand-in for the asset manager's StaticGroup: a named group of assets of some media types.

using System.Collections.ObjectModel;
using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    /// <summary>
    /// Keeps a named list of assets of one media type; AddAsset skips null and already-listed
    /// assets, and renaming raises a Name change notice.
    /// </summary>
    public class StaticGroup : DataModel
    {
        protected readonly ObservableCollection<Asset> _assets = new ObservableCollection<Asset>();
        private string _name;

        public StaticGroup(string name, MediaTypes type)
        {
            _name = name;
            Type = type;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public MediaTypes Type { get; private set; }

        public ObservableCollection<Asset> ReadOnlyAssets
        {
            get { return _assets; }
        }

        public void AddAsset(Asset asset)
        {
            if (asset != null && !_assets.Contains(asset))
            {
                _assets.Add(asset);
            }
        }
    }
}
