// Stand-in for the editing engine's TextFillMode: how a text or outline is filled.

namespace SelleVan.Editing
{
    public enum TextFillMode
    {
        FillModeSolid,
        FillModeRadient,
        FillModeTexture,
        Pure,
        Gradient,
        NoGradient,
    }
}
