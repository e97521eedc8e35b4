// Stand-in for the editing engine's TextAlignment: how title text lines up.

namespace SelleVan.Editing
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right,
    }
}
