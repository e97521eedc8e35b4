// Stand-in for the preview's PlaybackStateChangedEventArgs: the player's new state.

using System;
using SelleVan.Common;

namespace SelleVan.Preview.Interface
{
    public class PlaybackStateChangedEventArgs : EventArgs
    {
        public PlaybackStateChangedEventArgs(PlaybackState state)
        {
            State = state;
        }

        public PlaybackState State { get; private set; }
    }
}
