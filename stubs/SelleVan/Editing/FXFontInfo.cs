// Stand-in for the editing engine's FXFontInfo: a title's font face, size and style flags (FXFontStyle bits).

namespace SelleVan.Editing
{
    public struct FXFontInfo
    {
        public string fontName;
        public uint fontSize;
        public uint fontStyle;
    }
}
