// Stand-in for the editing engine's IEditItem: an open movie of a title with its settings, media library and undo history.

using SelleVan.Assets.Interface;
using SelleVan.Editing;
using SelleVan.MovieOption.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.Editing.Interface
{
    public interface IEditItem
    {
        Timeline Movie { get; }

        IMovieSetting Setting { get; set; }

        History History { get; }

        ILibrary Library { get; }
    }
}
