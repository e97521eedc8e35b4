// Stand-in for the editing engine's ItemAddedEventArgs: items were just added to a movie (no listener reads which).

using System;
using System.Collections.Generic;
using SelleVan.Movie.Interface;

namespace SelleVan.Editing
{
    public class ItemAddedEventArgs : EventArgs
    {
        public ItemAddedEventArgs(IList<IMovieItem> items)
        {
        }
    }
}
