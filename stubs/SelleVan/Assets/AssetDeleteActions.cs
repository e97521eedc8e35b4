// Stand-in for the asset library's AssetDeleteActions: why assets were deleted.

namespace SelleVan.Assets.Interface
{
    public enum AssetDeleteActions
    {
        AssetDelete,
        Library,
        ReleaseAssetResource,
    }
}
