// Stand-in for the asset library's AssetChangedEventArgs: which media asset of which library changed (its old and new state).

using System;

namespace SelleVan.Assets.Interface
{
    public class AssetChangedEventArgs : EventArgs
    {
        public AssetChangedEventArgs(Guid libraryId, IMediaAsset oldMedia, IMediaAsset newMedia)
        {
            LibraryId = libraryId;
            OldMedia = oldMedia;
            NewMedia = newMedia;
        }

        public Guid LibraryId { get; private set; }

        public IMediaAsset OldMedia { get; private set; }

        public IMediaAsset NewMedia { get; private set; }
    }
}
