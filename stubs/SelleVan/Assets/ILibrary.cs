// Stand-in for the asset library's ILibrary: the media library of an open movie.

using System;
using System.Collections.Generic;

namespace SelleVan.Assets.Interface
{
    public interface ILibrary
    {
        Guid ID { get; }

        void AddMediaAssetAsync(IEnumerable<string> files, bool selectAdded);

        void CopyMediaAssets(ILibrary source);

        AssetId GetMediaAsset(string fileName);

        void SyncFavorites();
    }
}
