// Stand-in for the asset manager's CategoryType: the kind of an effect category.

namespace SelleVan.AssetsManager
{
    public enum CategoryType
    {
        AudioEffect,
        Background,
        Graphics,
        MediaCollage,
        PIPTemplate,
        Text,
        ThemedDisplayItem,
        ThemedMediaText,
        Transition,
        VideoEffect,
        VideoTransition,
    }
}
