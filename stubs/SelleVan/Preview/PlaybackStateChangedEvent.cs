// Stand-in for the preview's PlaybackStateChangedEvent: raised when the player starts, pauses or stops.

using SelleVan.Common;

namespace SelleVan.Preview.Interface
{
    public class PlaybackStateChangedEvent : CompositeWpfEvent<PlaybackStateChangedEventArgs>
    {
    }
}
