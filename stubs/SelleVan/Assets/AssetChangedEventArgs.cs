// Stand-in for the asset library's AssetChangedEventArgs: which media asset changed (its new state).

using System;

namespace SelleVan.Assets.Interface
{
    public class AssetChangedEventArgs : EventArgs
    {
        public AssetChangedEventArgs(Guid libraryId, IMediaAsset oldMedia, IMediaAsset newMedia)
        {
            NewMedia = newMedia;
        }

        public IMediaAsset NewMedia { get; private set; }
    }
}
