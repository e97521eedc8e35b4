// Stand-in for the editing engine's MovieEditToolChangedEvent: published when the timeline's edit tool (select, razor, ...) changes.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class MovieEditToolChangedEvent : CompositeWpfEvent<MovieEditToolChangedEventArgs>
    {
    }
}
