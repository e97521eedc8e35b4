// Stand-in for the editing engine's TimelineChangedEventHandler: the handler of Timeline.TimelineChanged.

namespace SelleVan.Editing
{
    public delegate void TimelineChangedEventHandler(object sender, TimelineChangedEventArgs e);
}
