// Stand-in for the preview engine's PlaybackTimeChangedEvent: raised while the main player plays or stops.

using SelleVan.Common;

namespace SelleVan.Preview.Interface
{
    public class PlaybackTimeChangedEvent : CompositeWpfEvent<PlaybackTimeChangedEventArgs>
    {
    }
}
