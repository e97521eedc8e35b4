// Stand-in for the editing engine's FXPropertyType: the kind of an effect property.

namespace SelleVan.Editing
{
    public enum FXPropertyType
    {
        Unknown,
        Double,
        Position,
        Scale,
        MTProjectPath,
    }
}
