using System;

namespace SelleVan.Common
{
    /// <summary>
    /// What a player or builder reports: the event and the data that goes with it (a position, a
    /// state, an image, or null).
    /// </summary>
    public class PlaybackEventArgs : EventArgs
    {
        public PlaybackEventArgs(PlaybackEvent playbackEvent)
            : this(playbackEvent, null)
        {
        }

        public PlaybackEventArgs(PlaybackEvent playbackEvent, object data)
        {
            Event = playbackEvent;
            Data = data;
        }

        public PlaybackEvent Event { get; private set; }

        public object Data { get; set; }

        public static PlaybackEventArgs Create(PlaybackEvent playbackEvent)
        {
            return new PlaybackEventArgs(playbackEvent, null);
        }

        public static PlaybackEventArgs Create(PlaybackEvent playbackEvent, object data)
        {
            return new PlaybackEventArgs(playbackEvent, data);
        }
    }
}
