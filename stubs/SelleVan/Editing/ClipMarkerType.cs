// Stand-in for the editing engine's ClipMarkerType: how a marker was set (by hand or by rhythm detection).

namespace SelleVan.Editing
{
    public enum ClipMarkerType
    {
        ManualSet,
        RhythmDefined,
        RhythmDetect,
    }
}
