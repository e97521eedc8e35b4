// Stand-in for the preview engine's PlaybackTimeChangedEventArgs: the main player's state (NVCommon's PlaybackState) and position (frames).

using System;
using SelleVan.Common;

namespace SelleVan.Preview.Interface
{
    public class PlaybackTimeChangedEventArgs : EventArgs
    {
        public PlaybackState State { get; private set; }

        public long Position { get; private set; }
    }
}
