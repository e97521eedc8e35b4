// Stand-in for the asset library's AssetDeleteEventArgs: which assets were deleted, and why.

using System;
using System.Collections.Generic;

namespace SelleVan.Assets.Interface
{
    public class AssetDeleteEventArgs : EventArgs
    {
        public AssetDeleteEventArgs(AssetDeleteActions deletedActions, Guid libraryId, IList<AssetId> assetIdList)
        {
            DeletedActions = deletedActions;
            AssetIdList = assetIdList;
        }

        public AssetDeleteActions DeletedActions { get; private set; }

        public IList<AssetId> AssetIdList { get; private set; }
    }
}
