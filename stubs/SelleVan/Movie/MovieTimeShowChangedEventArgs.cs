// Stand-in for the editing engine's MovieTimeShowChangedEventArgs: the play head moved (no listener here reads its old and new position).

using System;

namespace SelleVan.Movie.Interface
{
    public class MovieTimeShowChangedEventArgs : EventArgs
    {
        public MovieTimeShowChangedEventArgs(long oldTime, long newTime)
        {
        }
    }
}
