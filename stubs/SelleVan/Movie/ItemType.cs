// Stand-in for the editing engine's ItemType: the kind of a timeline item.

namespace SelleVan.Movie.Interface
{
    public enum ItemType
    {
        AudioItem,
        CompositeItem,
        Image,
        ImageItem,
        ItemBlackVideo,
        ItemMedia,
        ItemStillVideo,
        Photo,
        Video,
        VideoColor,
        VideoItem,
        VisualAsset,
        PVImageDirItem,
        PVVideoItem,
        PlaceholderItem,
    }
}
