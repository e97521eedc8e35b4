// Stand-in for the editing engine's FXPropertyType: the kind of an effect property.

namespace SelleVan.Editing
{
    public enum FXPropertyType
    {
        Unknown,
        Bool,
        Long,
        Double,
        Enum,
        Color,
        Position,
        Scale,
        Text,
        Frame,
        MTProjectPath,
    }
}
