// Stand-in for the editing engine's MovieTimeShowChangedEventArgs: the play head moved, with its old and new position in frames.

using System;

namespace SelleVan.Movie.Interface
{
    public class MovieTimeShowChangedEventArgs : EventArgs
    {
        public MovieTimeShowChangedEventArgs(long oldTime, long newTime)
        {
            OldTime = oldTime;
            NewTime = newTime;
        }

        public long OldTime { get; private set; }

        public long NewTime { get; private set; }
    }
}
