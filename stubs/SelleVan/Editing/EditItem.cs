// Stand-in for the editing engine's edit item: keeps a movie, its setting, its media library and its undo history.

using SelleVan.Assets.Interface;
using SelleVan.Editing.Interface;
using SelleVan.MovieOption.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.Editing
{
    public class EditItem : IEditItem
    {
        private readonly Timeline _movie;
        private readonly History _history = new History();
        private readonly ILibrary _library;
        private IMovieSetting _setting;

        public EditItem(Timeline movie, IMovieSetting setting, ILibrary library)
        {
            _movie = movie;
            // The movie's undo history is the item's.
            _movie.UndoHistory = _history;
            Setting = setting;
            _library = library;
        }

        public Timeline Movie
        {
            get { return _movie; }
        }

        /// <summary>
        /// The movie's subtitle tracks count their frames at the setting's rate.
        /// </summary>
        public IMovieSetting Setting
        {
            get { return _setting; }
            set
            {
                _setting = value;
                foreach (SubtitleTrack track in System.Linq.Enumerable.OfType<SubtitleTrack>(_movie.ReadOnlyTracks))
                {
                    track.FrameRate = value != null ? value.FrameRate.DoubleValue : 0;
                }
            }
        }

        public History History
        {
            get { return _history; }
        }

        public ILibrary Library
        {
            get { return _library; }
        }
    }
}
