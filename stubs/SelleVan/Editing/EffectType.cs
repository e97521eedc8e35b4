// Stand-in for the editing engine's EffectType: the kind of an effect.

namespace SelleVan.Editing
{
    /// <summary>
    /// The other names the editor gives the anchor point, position, rotation and scale effects are
    /// aliases of them.
    /// </summary>
    public enum EffectType
    {
        Anchor,
        Audio,
        Color_Adjustment,
        EffectCrop,
        EffectSerial,
        EffectType_Color,
        Other,
        Pan,
        PipEffect,
        Position,
        Rotation,
        Scale,
        TYPE_WIRE_REMOVAL,
        Transform,
        Transform3D,
        Transparency,
        Volume,
        AnchorPoint = Anchor,
        AnchorPointEffect = Anchor,
        EffectAnchorPoint = Anchor,
        PositionEffect = Position,
        EffectPosition = Position,
        Rotate = Rotation,
        ScaleEffect = Scale,
        EFFECT_SCALE = Scale,
    }
}
