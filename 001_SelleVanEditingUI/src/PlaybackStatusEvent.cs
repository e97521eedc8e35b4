using System;

namespace SelleVan.EditingUI
{
	using SelleVan.Common;
    /// <summary>
    /// Carries a playback state, a position and an optional payload to subscribers.
    /// </summary>
    public class PlaybackStatusEventArgs : EventArgs
    {

        public PlaybackStatusEventArgs(PlaybackState state, long position, object data)
        {
            this.State = state;
            this.Position = position;
            this.Data = data;
        }
		
        public SelleVan.Common.PlaybackState State
        {
            get;
            set;
        }
		
		/// <summary>
		/// 视频当前的时间
		/// </summary>
        public long Position
        {
            get;
            set;
        }
		
        public object Data
        {
            get;
            set;
        }
    }

    /// <summary>
    /// When player successfully plays a file, it will fire this event for outer users
    /// </summary>
    public class PlaybackStatusEvent : CompositeWpfEvent<PlaybackStatusEventArgs>
    {
        public PlaybackStatusEvent()
        {
        }
    }
}
