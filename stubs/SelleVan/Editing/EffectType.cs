// Stand-in for the editing engine's EffectType: the kind of an effect.

namespace SelleVan.Editing
{
    public enum EffectType
    {
        Anchor,
        EFFECT_SCALE,
        AnchorPoint,
        AnchorPointEffect,
        Audio,
        Color_Adjustment,
        EffectAnchorPoint,
        EffectCrop,
        EffectPosition,
        EffectSerial,
        EffectType_Color,
        Other,
        Pan,
        PipEffect,
        Position,
        PositionEffect,
        Rotate,
        Rotation,
        Scale,
        ScaleEffect,
        TYPE_WIRE_REMOVAL,
        Transform,
        Transform3D,
        Transparency,
        Volume,
    }
}
