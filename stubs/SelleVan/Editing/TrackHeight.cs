// Stand-in for the editing engine's TrackHeight: the height a track row is shown at.

namespace SelleVan.Editing
{
    public enum TrackHeight
    {
        Default,
        HeightAuto,
        UserDefined,
        Hidden,
        Min,
        Max,
        AudioWave,
        // The other names of the three heights the height rule knows: the small ones are Min,
        // the medium and mixed ones Default, the large ones Max.
        HeightS = Min,
        Minimum = Min,
        Small = Min,
        HeightM = Default,
        Normal = Default,
        Medium = Default,
        Mixed = Default,
        HeightXL = Max,
        Large = Max,
        Extended = Max,
        // The height a resize sets, which the tracks test as UserDefined; Custom is the height
        // handed in by the row (the user's own height) as well.
        User = UserDefined,
        Custom = UserDefined,
    }
}
