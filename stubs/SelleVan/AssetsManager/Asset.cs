// Stand-in for the asset manager's Asset: a library item with its id, name, kind, thumbnail and favourite mark.

using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.AssetsManager
{
    public class Asset : DataModel
    {
        private string _name;
        private bool _isFavorite;

        public Asset()
        {
        }

        public Asset(AssetId assetId, string name, MediaTypes mediaType)
        {
            AssetID = assetId;
            _name = name;
            MediaType = mediaType;
        }

        public AssetId AssetID { get; set; }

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

        public MediaTypes MediaType { get; set; }

        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                if (_isFavorite != value)
                {
                    _isFavorite = value;
                    NotifyPropertyChanged("IsFavorite");
                }
            }
        }

        /// <summary>
        /// The name of the sub-group the asset is listed under, if any.
        /// </summary>
        public string SubGroupName { get; private set; }

        public FrameSource ThumbnailSource { get; protected set; }

        /// <summary>
        /// How many timeline items use the asset.
        /// </summary>
        public int ReferenceCount { get; private set; }

        public string CheckSum { get; private set; }

        /// <summary>
        /// The library's changes (rename, label, removal) are steps of the open edit item's history,
        /// the one the editor's Undo and Redo act on.
        /// </summary>
        public History UndoHistory
        {
            get
            {
                SelleVan.Editing.Interface.IEditItem item = SelleVan.Editing.EditingSolution.Manager.CurrentItem;
                return item != null ? item.History : null;
            }
        }
    }
}
