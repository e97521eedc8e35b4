// Stand-in for the editing engine's FXFontStyle: the style flags of title text, combined bit by bit.

using System;

namespace SelleVan.Editing
{
    [Flags]
    public enum FXFontStyle
    {
        FXBold = 1,
        FXItalic = 2,
        FXUnderLine = 4,
        FXStrikeOut = 8,
    }
}
