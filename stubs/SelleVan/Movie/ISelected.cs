// Stand-in for the movie model's ISelected: the selected items of a movie view.

using System.Collections.Generic;

namespace SelleVan.Movie.Interface
{
    public interface ISelected
    {
        List<IMovieItem> SelectedItems { get; }

        IMovieItem OnlySelectedItem { get; set; }
    }
}
