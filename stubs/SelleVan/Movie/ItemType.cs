// Stand-in for the editing engine's ItemType: the kind of a timeline item.

namespace SelleVan.Movie.Interface
{
    public enum ItemType
    {
        AudioItem,
        CompositeItem,
        Image,
        ItemBlackVideo,
        ItemMedia,
        ItemStillVideo,
        Video,
        VideoColor,
        VisualAsset,
        PVImageDirItem,
        PVVideoItem,
        PlaceholderItem,
        // Names the editor uses for the kinds above.
        ImageItem = Image,
        Photo = Image,
        VideoItem = Video,
    }
}
