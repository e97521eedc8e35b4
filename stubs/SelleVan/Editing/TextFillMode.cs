// Stand-in for the editing engine's TextFillMode: how a text or outline is filled.

namespace SelleVan.Editing
{
    public enum TextFillMode
    {
        FillModeSolid,
        FillModeRadient,
        FillModeTexture,
        // The other names the colour and shadow panels use for solid and gradient fills.
        Pure = FillModeSolid,
        NoGradient = FillModeSolid,
        Gradient = FillModeRadient,
    }
}
