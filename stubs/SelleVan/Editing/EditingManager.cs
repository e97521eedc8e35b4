// Stand-in for the editing engine's title manager: keeps the open titles, the current one, the editing status, and the loader and saver.

using System.Collections.Generic;
using SelleVan.Common;
using SelleVan.Editing.Interface;
using SelleVan.Movie.Interface;
using SelleVan.MovieOption.Interface;

namespace SelleVan.Editing
{
    public class EditingManager
    {
        private readonly Dictionary<int, EditTitle> _titles = new Dictionary<int, EditTitle>();
        private EditingStatus _editingStatus = EditingStatus.None;
        private readonly MovieLoader _loader;
        private readonly MovieSaver _saver;

        public EditingManager()
        {
            _loader = new MovieLoader(this);
            _saver = new MovieSaver(this);
            CurrentTitleId = -1;
        }

        public MovieLoader Loader
        {
            get { return _loader; }
        }

        public MovieSaver Saver
        {
            get { return _saver; }
        }

        /// <summary>
        /// Loads the engine's effects before the editing page is built; the stand-in engine has none to load.
        /// </summary>
        public void InitEffect()
        {
        }

        public int CurrentTitleId { get; set; }

        public EditTitle CurrentTitle
        {
            get { return GetEditTitle(CurrentTitleId); }
        }

        /// <summary>
        /// The movie of the current title's active mode; null with no title open.
        /// </summary>
        public IEditItem CurrentItem
        {
            get { return CurrentTitle == null ? null : CurrentTitle.ActiveMovie; }
        }

        public EditingStatus EditingStatus
        {
            get { return _editingStatus; }
        }

        public void SetEditingStatus(EditingStatus status)
        {
            if (_editingStatus == status)
            {
                return;
            }
            EditingStatus old = _editingStatus;
            _editingStatus = status;
            EditingSolution.GetEvent<EditingStatusChangedEvent>().Publish(new EditingStatusChangedEventArgs(old, status));
        }

        public bool IsValidTitleId(int titleId)
        {
            return _titles.ContainsKey(titleId);
        }

        public EditTitle GetEditTitle(int titleId)
        {
            EditTitle title;
            return _titles.TryGetValue(titleId, out title) ? title : null;
        }

        public IEditItem GetEditingItemByTitleId(int titleId)
        {
            EditTitle title = GetEditTitle(titleId);
            return title == null ? null : title.ActiveMovie;
        }

        public EditTitle AddEditTitle(int titleId)
        {
            EditTitle title = GetEditTitle(titleId);
            if (title == null)
            {
                title = new EditTitle(titleId);
                _titles.Add(titleId, title);
            }
            return title;
        }

        public void RemoveEditTitle(int titleId)
        {
            _titles.Remove(titleId);
            if (CurrentTitleId == titleId)
            {
                CurrentTitleId = -1;
            }
        }

        public void CreateEasyMovie(EditTitle title)
        {
            // A title keeps the movie it has (the mode switch calls this on every switch).
            title.EasyMovie = title.EasyMovie ?? CreateMovie(title, MovieMode.Easy);
        }

        public void CreateAdvMovie(EditTitle title)
        {
            title.AdvMovie = title.AdvMovie ?? CreateMovie(title, MovieMode.Expert);
        }

        /// <summary>
        /// Sets the setting of the current title (both its movies) and returns the one the current
        /// movie had; a setting that replaces another is published (MovieOptionChangedEvent), on
        /// which the expert timeline rescales its movie's clips. The easy movie (the storyboard)
        /// has no such listener: its clips are rescaled here, so they keep their length in seconds.
        /// </summary>
        public IMovieSetting SetMovieSetting(IMovieSetting setting)
        {
            IEditItem item = CurrentItem;
            if (item == null)
            {
                return null;
            }
            IMovieSetting previous = item.Setting;
            SetEditItemSetting(CurrentTitle.EasyMovie, setting);
            SetEditItemSetting(CurrentTitle.AdvMovie, setting);
            if (previous != null && setting != null)
            {
                if (CurrentTitle.EasyMovie != null)
                {
                    CurrentTitle.EasyMovie.Movie.UpdateItemsFrameRate(previous.FrameRate.DoubleValue, setting.FrameRate.DoubleValue);
                }
                EditingSolution.GetEvent<MovieOptionChangedEvent>().Publish(new MovieOptionChangedEventArgs(previous, setting));
            }
            return previous;
        }

        public void SetEditItemSetting(IEditItem item, IMovieSetting setting)
        {
            if (item != null)
            {
                item.Setting = setting;
            }
        }

        /// <summary>
        /// Forgets every change of the open titles: nothing is left to undo or redo.
        /// </summary>
        public void ClearAllChange()
        {
            foreach (EditTitle title in _titles.Values)
            {
                foreach (EditItem item in new[] { title.EasyMovie, title.AdvMovie, title.TemplateMovie })
                {
                    if (item != null)
                    {
                        item.History.Clear();
                    }
                }
            }
        }

        private static EditItem CreateMovie(EditTitle title, MovieMode mode)
        {
            Timeline movie = new Timeline();
            movie.MovieMode = mode;
            AddEmptyTracks(movie, mode);
            IMovieSetting setting = title.ActiveMovie != null ? title.ActiveMovie.Setting : null;
            return new EditItem(movie, setting ?? DefaultSetting(), new SelleVan.AssetsManager.Library());
        }

        /// <summary>
        /// The setting a timeline starts with when its title hands in none: the editor's timeline
        /// defaults (TimelineSetion: frame rate, size, widescreen or 4:3).
        /// </summary>
        private static IMovieSetting DefaultSetting()
        {
            TimelineSetion defaults = new TimelineSetion();
            return new MovieSetting
            {
                FrameRate = VMDFrameRate.FromDouble(defaults.FrameRate),
                Resolution = VMDResolution.FromInt(defaults.CustomWidth, defaults.CustomHeight),
                AspectRatio = defaults.VideoResolution == VideoResolution.TV_Widescreen ? VMDAspectRatio.From16x9() : VMDAspectRatio.From4x3()
            };
        }

        /// <summary>
        /// A new movie starts with the empty tracks its editor reads. The easy movie: the video, the
        /// video's audio, the text (a second video track), the music and the narration. The expert
        /// movie: the effect track on top, the main video track with its own audio track, the
        /// subtitle track, then the music and the narration last.
        /// </summary>
        private static void AddEmptyTracks(Timeline movie, MovieMode mode)
        {
            if (mode == MovieMode.Easy)
            {
                movie.AddTrack(new VideoTrack());
                movie.AddTrack(new AudioTrack());
                movie.AddTrack(new VideoTrack());
                movie.AddTrack(new AudioTrack());
                movie.AddTrack(new AudioTrack());
            }
            else if (mode == MovieMode.Expert)
            {
                movie.AddTrack(new EffectTrack());
                movie.AddTrack(true, true);
                movie.AddTrack(new SubtitleTrack());
                movie.AddTrack(new AudioTrack());
                movie.AddTrack(new AudioTrack());
            }
        }
    }
}
