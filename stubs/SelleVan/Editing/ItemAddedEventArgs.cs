// Stand-in for the editing engine's ItemAddedEventArgs: the items just added to a movie.

using System;
using System.Collections.Generic;
using SelleVan.Movie.Interface;

namespace SelleVan.Editing
{
    public class ItemAddedEventArgs : EventArgs
    {
        public ItemAddedEventArgs(IList<IMovieItem> items)
        {
            Items = items;
        }

        public IList<IMovieItem> Items { get; private set; }
    }
}
