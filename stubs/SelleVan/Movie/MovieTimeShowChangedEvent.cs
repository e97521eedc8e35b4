// Stand-in for the editing engine's MovieTimeShowChangedEvent: raised when the play head moves.

using SelleVan.Common;

namespace SelleVan.Movie.Interface
{
    public class MovieTimeShowChangedEvent : CompositeWpfEvent<MovieTimeShowChangedEventArgs>
    {
    }
}
