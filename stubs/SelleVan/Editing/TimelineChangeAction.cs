// Stand-in for the editing engine's TimelineChangeAction: what changed on the timeline.

namespace SelleVan.Editing
{
    public enum TimelineChangeAction
    {
        timelineVersionChanged,
        trackVisibilityChanged,
    }
}
