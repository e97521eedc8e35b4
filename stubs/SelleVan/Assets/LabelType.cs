// Stand-in for the asset library's LabelType: the colour label of an asset.

namespace SelleVan.Assets.Interface
{
    public enum LabelType
    {
        Blue,
        Green,
        Grey,
        Light,
        LightBlue,
        Magenta,
        None,
        Orange,
        Red,
        White,
        Yellow,
    }
}
