// Stand-in for the editing engine's MovieSelectedChangedEvent: raised when another movie becomes the current one.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class MovieSelectedChangedEvent : CompositeWpfEvent<MovieSelectedChangedEventArgs>
    {
    }
}
