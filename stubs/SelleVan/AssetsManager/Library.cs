// Stand-in for the asset manager's Library: the media assets of an open movie, one per file, listed in its media category's groups.

using System;
using System.Collections.Generic;
using System.IO;
using SelleVan.Assets.Interface;

namespace SelleVan.AssetsManager
{
    public class Library : ILibrary
    {
        private readonly Guid _id = Guid.NewGuid();
        private readonly List<AssetId> _assets = new List<AssetId>();

        private MediaCategory _mediaCategory;

        public MediaCategory MediaCategory
        {
            get { return _mediaCategory ?? (_mediaCategory = new MediaCategory(this)); }
        }

        public void ClearAssets()
        {
            _assets.Clear();
        }

        public Guid ID
        {
            get { return _id; }
        }

        /// <summary>
        /// Adds an asset for each file not yet in the library; files that don't exist or are no
        /// media are skipped.
        /// </summary>
        public void AddMediaAssetAsync(IEnumerable<string> files, bool selectAdded)
        {
            foreach (string file in files)
            {
                if (File.Exists(file) && GetMediaAsset(file) == null)
                {
                    AssetId asset = AssetId.FromFile(file);
                    if (asset.Type != AssetType.None)
                    {
                        _assets.Add(asset);
                        MediaCategory.AddFile(asset);
                    }
                }
            }
        }

        public void CopyMediaAssets(ILibrary source)
        {
            Library library = source as Library;
            if (library == null)
            {
                return;
            }
            foreach (AssetId asset in library._assets)
            {
                if (!_assets.Contains(asset))
                {
                    _assets.Add(asset);
                    MediaCategory.AddFile(asset);
                }
            }
        }

        public AssetId GetMediaAsset(string fileName)
        {
            return _assets.Find(a => string.Equals(a.FileName, fileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// One library per movie here: there is no other library to take favourites from.
        /// </summary>
        public void SyncFavorites()
        {
        }
    }
}
