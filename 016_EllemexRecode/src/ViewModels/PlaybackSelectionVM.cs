/*
 * Builds the audio, subtitle and title choices for the playback menu from the master view model's
 * current title and its controller. Each choice is a SelectionItem whose handler writes the pick
 * back to the controller or the master view model when the entry becomes checked. Initial checked
 * states come from the controller's current audio track and subtitle, and from the currently
 * playing title. They are stored without firing any handler, so building the menu changes nothing.
 * Multi-angle titles become entries whose children are their angles.
 */
using System.Linq;
using Ellemex.Recode.CommonContracts;
using System.Collections.ObjectModel;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.ViewModels
{
    public class PlaybackSelectionVM
    {
        private MasterPlaybackVM _masterVM;
        public PlaybackSelectionVM(MasterPlaybackVM masterVM, bool currentTitleOnly)
        {
            _masterVM = masterVM;
            // Audio tracks are searched among all descendants of the title, while subtitles are
            // searched among direct children only.
            var audio = _masterVM.CurrentlyPlayingTitle == null ? Enumerable.Empty<IItem>() : _masterVM.CurrentlyPlayingTitle.Descendants().Where(o => o is IAudioStream);
            var currentAudio = _masterVM.Controller.CurrentAudioTrack;
            Audio = new ObservableCollection<SelectionItem<IAudioStream>>(
                    audio.Select(o => new SelectionItem<IAudioStream>(
                        o.Name,
                        o as IAudioStream,
                        OnAudioSelected,
                        currentAudio == o)));

            var subtitles = _masterVM.CurrentlyPlayingTitle == null ? Enumerable.Empty<IItem>() : _masterVM.CurrentlyPlayingTitle.Children.Where(o => o is ISubtitleStream);
            var currentSubtitle = _masterVM.Controller.CurrentSubtitle;
            Subtitles = new ObservableCollection<SelectionItem<ISubtitleStream>>(
                    subtitles.Select(o => new SelectionItem<ISubtitleStream>(
                        o.Name,
                        o as ISubtitleStream,
                        OnSubtitleSelected,
                        currentSubtitle == o)));
            // The "no subtitle" entry, with null data, is added only when at least one subtitle
            // exists. It starts checked when the controller has no current subtitle, and choosing
            // it sets CurrentSubtitle to null.
            if (Subtitles.Count > 0)
            {
                Subtitles.Insert(0, new SelectionItem<ISubtitleStream>(
                        StringLoader.Load("idsNoSubtitle"),
                        null,
                        OnSubtitleSelected,
                        currentSubtitle == null));
            }
            // When currentTitleOnly is true, Titles is left null.
            if (!currentTitleOnly)
            {
                // Angle items are dropped from the top level because SelectionTitle lists them as
                // children of their multi-angle title.
                var titles = masterVM.Titles.Where(o => !(o is PttBdAngle) && !(o is PttDvdAngle));
                Titles = new ObservableCollection<SelectionItem<PttItem>>(titles.Select(o => new SelectionTitle(
                    GetTitleName(o),
                    o,
                    OnTitleSelected,
                    _masterVM.CurrentlyPlayingTitle)));
            }
        }

        /// <summary>
        /// Titles under a DVD category are shown as "category: title"; other titles keep their own
        /// name.
        /// </summary>
        private string GetTitleName(PttItem item)
        {
            if (item.Parent is IDvdCategory)
            {
                return item.Parent.Name + ": " + item.Name;
            }
            return item.Name;
        }

        public ObservableCollection<SelectionItem<PttItem>> Titles { get; set; }
        public ObservableCollection<SelectionItem<ISubtitleStream>> Subtitles { get; set; }
        public ObservableCollection<SelectionItem<IAudioStream>> Audio { get; set; }

        private void OnAudioSelected(IAudioStream selectedAudio)
        {
            _masterVM.Controller.CurrentAudioTrack = selectedAudio;
        }

        private void OnTitleSelected(PttItem selectedTitle)
        {
            //ellemex lost all user settings when playing other title
            var wasPlaying = !_masterVM.Controller.IsPaused;
            _masterVM.CurrentlyPlayingTitle = selectedTitle;
            // If playback was paused before the switch, StartPaused is set and Play is called for
            // the new title.
            if (!wasPlaying)
            {
                _masterVM.Controller.IsPaused = false;
                _masterVM.Controller.StartPaused = true;
                _masterVM.Controller.Play();
            }
        }

        private void OnSubtitleSelected(ISubtitleStream selectedSubtitle)
        {
            _masterVM.Controller.CurrentSubtitle = selectedSubtitle;
        }
    }

    public class SelectionItem<T>
    {
        public delegate void SelectionHandler(T data);
        public event SelectionHandler OnCheckedChanged;

        protected bool _isChecked;

        public string Name { get; set; }
        public T Data { get; set; }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                if (value)
                {
                    // The handler runs only when the entry is checked; unchecking only stores the
                    // flag.
                    OnCheckedChanged(Data);
                }
            }
        }

        public bool IsCheckable
        {
            get
            {
                // Entries with children, such as multi-angle titles, act as headers and cannot be
                // checked themselves.
                return Children == null;
            }
        }

        public ObservableCollection<SelectionItem<T>> Children { get; set; }

        public SelectionItem(string name, T data, SelectionHandler handler, bool isChecked = false)
        {
            Name = name;
            OnCheckedChanged += handler;
            // The backing field is written directly, so an initially checked entry does not fire
            // its handler.
            _isChecked = isChecked;
            Data = data;
        }

    }
    public class SelectionTitle : SelectionItem<PttItem>
    {
        /// <summary>
        /// The base constructor always stores false, and the checked state is then set here from
        /// currentItem.
        /// </summary>
        public SelectionTitle(string name, PttItem data, SelectionHandler handler, IMediaItem currentItem) : base(name, data, handler)
        {
            if (string.IsNullOrEmpty(name))
            {
                Name = StringLoader.Load("idsDefault");
            }
            // Compared with == against the currently playing item; an angle entry matches when
            // that angle itself is playing.
            _isChecked = currentItem == data;
            if (data is PttDvdMultiAngleTitle || data is PttBdMultiangleTitle)
            {
                // Each angle becomes its own SelectionTitle with the same handler and current
                // item, so choosing an angle plays that angle.
                var angles = data.Children.Where(o => o is PttDvdAngle || o is PttBdAngle);
                Children = new ObservableCollection<SelectionItem<PttItem>>(
                         angles.Select(o => new SelectionTitle(o.Name, o as PttItem, handler, currentItem)));
            }
        }
    }
}
