/*
 * Names the assets view layouts, with Unknown first as the default.
 */
namespace SelleVan.EditingUI
{
    public enum AssetsViewMode
    {
        Unknown,
        ThumbnailMode,
        SmallThumbnailMode,
        ListMode,
    }
}
