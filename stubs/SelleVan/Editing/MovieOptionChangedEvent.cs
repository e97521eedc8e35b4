// Stand-in for the editing engine's MovieOptionChangedEvent: raised when the movie settings change.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class MovieOptionChangedEvent : CompositeWpfEvent<MovieOptionChangedEventArgs>
    {
    }
}
