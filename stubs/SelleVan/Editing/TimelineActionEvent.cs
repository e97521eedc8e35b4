// Stand-in for the editing engine's TimelineActionEvent: raised for timeline actions.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class TimelineActionEvent : CompositeWpfEvent<TimelineActionEventArgs>
    {
    }
}
