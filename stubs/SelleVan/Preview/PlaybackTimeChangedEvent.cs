// Stand-in for the preview engine's PlaybackTimeChangedEvent: the main player's play/stop event; no player here raises it.

using SelleVan.Common;

namespace SelleVan.Preview.Interface
{
    public class PlaybackTimeChangedEvent : CompositeWpfEvent<PlaybackTimeChangedEventArgs>
    {
    }
}
