// Stand-in for the editing engine's ItemActionEventArgs: what was done to which item, and over which range (-1 for none).

using System;
using SelleVan.Movie.Interface;

namespace SelleVan.Editing
{
    public class ItemActionEventArgs : EventArgs
    {
        public ItemActionEventArgs(ItemAction action)
            : this(action, null, -1, -1)
        {
        }

        public ItemActionEventArgs(ItemAction action, IMovieItem item)
            : this(action, item, -1, -1)
        {
        }

        public ItemActionEventArgs(ItemAction action, IMovieItem item, long startPos)
            : this(action, item, startPos, -1)
        {
        }

        public ItemActionEventArgs(ItemAction action, IMovieItem item, long startPos, long stopPos)
        {
            Action = action;
            Item = item;
            StartPos = startPos;
            StopPos = stopPos;
        }

        public ItemAction Action { get; private set; }

        public IMovieItem Item { get; private set; }

        public long StartPos { get; private set; }

        public long StopPos { get; private set; }
    }
}
