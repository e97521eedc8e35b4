// Stand-in for the editing engine's TrackHeight: the height a track row is shown at.

namespace SelleVan.Editing
{
    public enum TrackHeight
    {
        Default,
        HeightS,
        HeightM,
        HeightXL,
        HeightAuto,
        UserDefined,
        Hidden,
        Min,
        Minimum,
        Small,
        Normal,
        Medium,
        Large,
        Extended,
        Max,
        Custom,
        Mixed,
        AudioWave,
        // The height a resize sets, which the tracks test as UserDefined.
        User = UserDefined,
    }
}
