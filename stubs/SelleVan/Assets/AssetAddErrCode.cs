// Stand-in for the asset library's AssetAddErrCode: why a file could not be added to the library.

namespace SelleVan.Assets.Interface
{
    public enum AssetAddErrCode
    {
        FileInvalid,
    }
}
