using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelleVan.Common;
using SelleVan.EasyMode;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The easy-mode editor of a movie: its video (with the linked audio and the text), music and
    /// narration tracks, the selected items, the time cursor and the zoom of the storyboard.
    /// </summary>
    public class EasyModeViewModel : TreeViewItemViewModel, IMovieView
    {
        private static VisualItem _underTimeCursorItem;
        private static long _underTimeCursorOffset;

        private readonly Timeline _model;
        private readonly EasyModeVideoTrackViewModel _videoTrack;
        private readonly EasyModeMusicTrackViewModel _musicTrack;
        private readonly EasyModeNarrationTrackViewModel _narrationTrack;
        private readonly List<EasyModeVisualItemViewModel> _selectedItems = new List<EasyModeVisualItemViewModel>();
        private readonly List<long> _needToSeekPosList = new List<long>();
        private readonly EasyModeClipboard _clipboard = new EasyModeClipboard();
        private EasyModeEventHelper _easyModeEventHelper;
        private long _currentTime;
        private double _easyModeUIHeight;
        private double _zoom = EasyModeConstant.MINZOOM;
        internal bool isSlidingZoom;
        internal bool isKeepTimeCursorMiddle;

        /// <summary>
        /// The easy movie keeps its tracks in this order: video, the video's audio, text (a second
        /// video track), music, narration. A track the movie lacks is left out.
        /// </summary>
        public EasyModeViewModel(Timeline movie, TreeViewItemViewModel parent)
            : base(parent)
        {
            _model = movie;
            List<VideoTrack> videoTracks = movie.ReadOnlyTracks.OfType<VideoTrack>().ToList();
            List<AudioTrack> audioTracks = movie.ReadOnlyTracks.OfType<AudioTrack>().ToList();
            if (videoTracks.Count > 0)
            {
                _videoTrack = new EasyModeVideoTrackViewModel(videoTracks[0], audioTracks.Count > 0 ? audioTracks[0] : null,
                    videoTracks.Count > 1 ? videoTracks[1] : null, this);
                Children.Add(_videoTrack);
            }
            if (audioTracks.Count > 1)
            {
                _musicTrack = new EasyModeMusicTrackViewModel(audioTracks[1], this);
                Children.Add(_musicTrack);
            }
            if (audioTracks.Count > 2)
            {
                _narrationTrack = new EasyModeNarrationTrackViewModel(audioTracks[2], this);
                Children.Add(_narrationTrack);
            }
        }

        public Timeline DataModel
        {
            get { return _model; }
        }

        public ITimeShow TimeShow
        {
            get { return new EasyModeIShowTimeGenerator(this); }
        }

        public ISelected Selected
        {
            get { return new EasyModeISelectedGenerator(this); }
        }

        public EasyModeVideoTrackViewModel VideoTrack
        {
            get { return _videoTrack; }
        }

        public EasyModeMusicTrackViewModel MusicTrack
        {
            get { return _musicTrack; }
        }

        public EasyModeNarrationTrackViewModel NarrationTrack
        {
            get { return _narrationTrack; }
        }

        public History UndoHistory
        {
            get { return EditingViewSolution.Current == null ? null : EditingViewSolution.Current.History; }
        }

        /// <summary>
        /// Frames a second of the movie; 30 while no movie setting is known.
        /// </summary>
        public double FrameRate
        {
            get
            {
                return EditingViewSolution.Current != null && EditingViewSolution.Current.Setting != null && EditingViewSolution.Current.Setting.FrameRate.DoubleValue > 0
                    ? EditingViewSolution.Current.Setting.FrameRate.DoubleValue
                    : 30d;
            }
        }

        public ScreenViewType ScreenType
        {
            get
            {
                return EditingViewSolution.Current == null || EditingViewSolution.Current.Setting == null
                    ? ScreenViewType.Wide
                    : TimelineSettingHelper.CheckWideScreen(EditingViewSolution.Current.Setting);
            }
        }

        public long CurrentTime
        {
            get { return _currentTime; }
            set
            {
                long time = Math.Max(0, value);
                if (_currentTime != time)
                {
                    long old = _currentTime;
                    _currentTime = time;
                    OnPropertyChanged("CurrentTime");
                    EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish(new MovieTimeShowChangedEventArgs(old, time));
                }
            }
        }

        /// <summary>
        /// The movie ends with the last of its tracks.
        /// </summary>
        public long Duration
        {
            get
            {
                long duration = _videoTrack == null ? 0 : _videoTrack.Duration;
                if (_musicTrack != null)
                {
                    duration = Math.Max(duration, _musicTrack.Duration);
                }
                if (_narrationTrack != null)
                {
                    duration = Math.Max(duration, _narrationTrack.Duration);
                }
                return duration;
            }
        }

        /// <summary>
        /// The height the storyboard has on screen; item widths follow it.
        /// </summary>
        public double EasyModeUIHeight
        {
            get { return _easyModeUIHeight; }
            set
            {
                if (_easyModeUIHeight != value)
                {
                    _easyModeUIHeight = value;
                    OnPropertyChanged("EasyModeUIHeight");
                }
            }
        }

        public double Zoom
        {
            get { return _zoom; }
            set
            {
                double zoom = Math.Max(EasyModeConstant.MINZOOM, Math.Min(MaxZoom, value));
                if (_zoom != zoom)
                {
                    _zoom = zoom;
                    OnPropertyChanged("Zoom");
                }
            }
        }

        /// <summary>
        /// At the largest zoom a second of the longest clip is as wide as a short clip: the longest
        /// clip's length in seconds, at least the smallest zoom.
        /// </summary>
        public double MaxZoom
        {
            get
            {
                long longest = 0;
                if (_videoTrack != null)
                {
                    foreach (EasyModeVisualItemViewModel item in _videoTrack.Children.OfType<EasyModeVisualItemViewModel>())
                    {
                        longest = Math.Max(longest, item.Duration);
                    }
                }
                return Math.Max(EasyModeConstant.MINZOOM, Math.Floor(longest / FrameRate));
            }
        }

        public List<EasyModeVisualItemViewModel> SelectedItems
        {
            get { return _selectedItems; }
        }

        /// <summary>
        /// Positions to seek once the timeline changed; only the last one is used.
        /// </summary>
        public List<long> NeedToSeekPosList
        {
            get { return _needToSeekPosList; }
        }

        public EasyModeEventHelper EasyModeEventHelper
        {
            get { return _easyModeEventHelper; }
        }

        /// <summary>
        /// The scrolling area of the storyboard, once the view is loaded.
        /// </summary>
        public ScrollViewer EasyModeBoardContainer { get; private set; }

        public ICommand LoadedCommand
        {
            get { return new DelegateCommand<object>(OnLoaded); }
        }

        public ICommand UnLoadedCommand
        {
            get { return new DelegateCommand<object>(OnUnLoaded); }
        }

        #region Selection

        public void AddSelector(EasyModeVisualItemViewModel item)
        {
            if (item != null && !_selectedItems.Contains(item))
            {
                _selectedItems.Add(item);
                OnSelectionChanged();
            }
        }

        public void RemoveSelector(EasyModeVisualItemViewModel item)
        {
            _selectedItems.Remove(item);
            OnSelectionChanged();
        }

        public void ClearAllSelectors()
        {
            foreach (EasyModeVisualItemViewModel item in _selectedItems.ToList())
            {
                item.IsSelected = false;
            }
            _selectedItems.Clear();
            OnSelectionChanged();
        }

        /// <summary>
        /// Unselects everything but the video clips.
        /// </summary>
        public void ClearTextTransMusicNarrSelectors()
        {
            foreach (EasyModeVisualItemViewModel item in _selectedItems.Where(i => !(i is EasyModeVideoItemViewModel)).ToList())
            {
                item.IsSelected = false;
                _selectedItems.Remove(item);
            }
            OnSelectionChanged();
        }

        /// <summary>
        /// The detect menu's items ask again whether they can act on the selected items.
        /// </summary>
        private void OnSelectionChanged()
        {
            GeneralCommands.OpenMusicDetectionCommand.RaiseCanExecuteChanged();
            GeneralCommands.OpenCommercialDetectionCommand.RaiseCanExecuteChanged();
            GeneralCommands.OpenSceneDetectionCommand.RaiseCanExecuteChanged();
            GeneralCommands.OpenBeatDetectionCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The selected items follow a clip's selection, and so does the clip's linked audio.
        /// </summary>
        public void UpdateLinkSelectors(EasyModeVideoItemViewModel item)
        {
            if (item.IsSelected)
            {
                AddSelector(item);
            }
            else
            {
                RemoveSelector(item);
            }
            EasyModeNoEasyItemViewModel noEasyItem = item as EasyModeNoEasyItemViewModel;
            if (noEasyItem != null && noEasyItem.AudioItem != null && noEasyItem.AudioItem.IsValid)
            {
                noEasyItem.AudioItem.IsSelected = item.IsSelected;
                if (item.IsSelected)
                {
                    AddSelector(noEasyItem.AudioItem);
                }
                else
                {
                    RemoveSelector(noEasyItem.AudioItem);
                }
            }
        }

        public EasyModeVisualItemViewModel GetlastSelectedVideo()
        {
            return _selectedItems.LastOrDefault(i => i is EasyModeVideoItemViewModel);
        }

        /// <summary>
        /// Selects the clip under the time cursor alone.
        /// </summary>
        public void SelectItemByCurrentTime()
        {
            if (_videoTrack == null)
            {
                return;
            }
            EasyModeVideoItemViewModel item = _videoTrack.GetItemByTime(CurrentTime);
            ClearAllSelectors();
            if (item != null)
            {
                item.IsSelected = true;
                AddSelector(item);
            }
        }

        public static int CompareByStartTime(EasyModeVisualItemViewModel x, EasyModeVisualItemViewModel y)
        {
            return x.StartTime.CompareTo(y.StartTime);
        }

        public IEnumerable<EasyModeVisualItemViewModel> GetAllItems()
        {
            foreach (TreeViewItemViewModel track in Children)
            {
                foreach (EasyModeVisualItemViewModel item in track.Children.OfType<EasyModeVisualItemViewModel>())
                {
                    yield return item;
                }
            }
        }

        #endregion

        #region Time cursor

        public void SeekToPosition(long position)
        {
            CurrentTime = position;
            ScrollKeepTimeCursorVisible();
        }

        /// <summary>
        /// Queues the current time to be sought again once the timeline changed.
        /// </summary>
        public void SetSeekPosition()
        {
            _needToSeekPosList.Add(CurrentTime);
        }

        /// <summary>
        /// A speed change of the clip between start and end stretches the time under the cursor by
        /// the ratio of the old to the new speed.
        /// </summary>
        public void SeekForFastSlowEffectApplied(long startTime, long endTime, double oldZoomRatio, double newZoomRatio)
        {
            if (CurrentTime < startTime || CurrentTime > endTime || newZoomRatio == 0)
            {
                return;
            }
            SeekToPosition(startTime + (long)Math.Round((CurrentTime - startTime) * oldZoomRatio / newZoomRatio));
        }

        /// <summary>
        /// The time at a horizontal position of the storyboard.
        /// </summary>
        public long GetTimeByPos(double position)
        {
            return EasyModeConstant.GetMusicTimeByMargin(position, EasyModeUIHeight);
        }

        internal bool DetectTimeCursorVisible()
        {
            if (EasyModeBoardContainer == null)
            {
                return false;
            }
            double x = EasyModeConstant.GetMarginFromTime(CurrentTime, EasyModeUIHeight);
            return x >= EasyModeBoardContainer.HorizontalOffset && x <= EasyModeBoardContainer.HorizontalOffset + EasyModeBoardContainer.ViewportWidth;
        }

        public void ScrollKeepTimeCursorVisible()
        {
            if (EasyModeBoardContainer != null && !DetectTimeCursorVisible())
            {
                ScrollEasymodeBoard(EasyModeConstant.GetMarginFromTime(CurrentTime, EasyModeUIHeight) - EasyModeBoardContainer.ViewportWidth / 2);
            }
        }

        public void ScrollEasymodeBoard(double position)
        {
            if (EasyModeBoardContainer != null)
            {
                EasyModeBoardContainer.ScrollToHorizontalOffset(Math.Max(0, position));
            }
        }

        /// <summary>
        /// Remembers the clip under the time cursor and how far into it the cursor is, so an undo
        /// step can bring the cursor back to the same frame of that clip.
        /// </summary>
        public static void SaveUnderTimeCursorItem()
        {
            EasyModeViewModel easyMode = EditingViewSolution.EditViewModel == null ? null : EditingViewSolution.EditViewModel.CurrentEasyModel;
            _underTimeCursorItem = null;
            if (easyMode == null || easyMode._videoTrack == null)
            {
                return;
            }
            EasyModeVideoItemViewModel item = easyMode._videoTrack.GetItemByTime(easyMode.CurrentTime);
            if (item != null && item.DataModel != null)
            {
                _underTimeCursorItem = item.DataModel;
                _underTimeCursorOffset = easyMode.CurrentTime - item.StartTime;
            }
        }

        public static void SeekToUnderTimeCursorItem()
        {
            EasyModeViewModel easyMode = EditingViewSolution.EditViewModel == null ? null : EditingViewSolution.EditViewModel.CurrentEasyModel;
            if (easyMode == null || _underTimeCursorItem == null)
            {
                return;
            }
            long offset = Math.Min(_underTimeCursorOffset, Math.Max(0, _underTimeCursorItem.Duration - 1));
            easyMode.NeedToSeekPosList.Add(_underTimeCursorItem.StartTime + offset);
        }

        #endregion

        #region Zoom and tracks

        public void ZoomIn()
        {
            Zoom = Zoom * 2;
        }

        public void ZoomOut()
        {
            Zoom = Zoom / 2;
        }

        /// <summary>
        /// After a rhythm was applied the clips' lengths changed: the zoom is kept within the new
        /// largest zoom.
        /// </summary>
        public void ApplyRhythmApplyZoom()
        {
            Zoom = Zoom;
            OnPropertyChanged("MaxZoom");
        }

        /// <summary>
        /// The tracks follow their models by themselves; the movie's length and zoom are told again.
        /// </summary>
        public void UpdateTracks()
        {
            OnPropertyChanged("Duration");
            OnPropertyChanged("MaxZoom");
        }

        #endregion

        #region Cut, copy and paste

        /// <summary>
        /// The selected clips of the video track (not the empty slot), in their order.
        /// </summary>
        private List<VisualItem> SelectedClips
        {
            get { return _selectedItems.OfType<EasyModeVideoItemViewModel>().Where(i => i.IsValid).OrderBy(i => i.StartTime).Select(i => i.DataModel).ToList(); }
        }

        /// <summary>
        /// Pastes after the last selected clip, or at the end of the movie.
        /// </summary>
        private void PasteItems()
        {
            List<VisualItem> clips = SelectedClips;
            IList<VisualItem> onTrack = _videoTrack.DataModel.ReadOnlyItems;
            int index = clips.Count == 0 ? onTrack.Count : onTrack.IndexOf(clips[clips.Count - 1]) + 1;
            _clipboard.Paste(index, _videoTrack.ExpressTrackOperation, UndoHistory);
        }

        /// <summary>
        /// The selected text over a clip (or the one whose menu was used) is split at the time
        /// cursor, as one undo step; null when the cursor is not inside it.
        /// </summary>
        private EasyModeTextItemViewModel GetTextToCut(object param)
        {
            EasyModeTextItemViewModel text = param as EasyModeTextItemViewModel ?? _selectedItems.OfType<EasyModeTextItemViewModel>().FirstOrDefault();
            return text != null && text.DataModel != null && CurrentTime > text.MarkIn && CurrentTime < text.MarkOut ? text : null;
        }

        private void CutText(object param)
        {
            EasyModeTextItemViewModel text = GetTextToCut(param);
            if (text != null)
            {
                UndoHistory.Start("UndoUnit_Cut", EditingViewSolution.OnTimelineChanged);
                _videoTrack.CutText(text.DataModel, CurrentTime);
                UndoHistory.Commit();
            }
        }

        /// <summary>
        /// The storyboard's menus use these commands while its view is loaded.
        /// </summary>
        private void RegisterEditCommands(bool register)
        {
            if (!register || _videoTrack == null)
            {
                CompositeCommand[] commands = { EasyModeCommands.CutItemsCommand, EasyModeCommands.CopyItemsCommand, EasyModeCommands.PasteItemsCommand, EasyModeCommands.TextCutCommand };
                foreach (CompositeCommand command in commands)
                {
                    command.UnregisterCommand(GetHashCode());
                }
                return;
            }
            EasyModeCommands.CutItemsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                param => _clipboard.Cut(SelectedClips, _videoTrack.ExpressTrackOperation, UndoHistory), param => SelectedClips.Count > 0));
            EasyModeCommands.CopyItemsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                param => _clipboard.Copy(SelectedClips), param => SelectedClips.Count > 0));
            EasyModeCommands.PasteItemsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(param => PasteItems(), param => _clipboard.HasItems));
            EasyModeCommands.TextCutCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(CutText, param => GetTextToCut(param) != null));
        }

        #endregion

        private void OnLoaded(object sender)
        {
            RegisterDetectionCommands(true);
            RegisterEditCommands(true);
            FrameworkElement view = sender as FrameworkElement;
            if (view == null)
            {
                return;
            }
            EasyModeBoardContainer = view.FindName("EasyModeContentScrollViewer") as ScrollViewer;
            if (_easyModeEventHelper == null)
            {
                _easyModeEventHelper = new EasyModeEventHelper(view, this);
            }
            _easyModeEventHelper.AttachUIEvent(view);
        }

        private void OnUnLoaded(object sender)
        {
            RegisterDetectionCommands(false);
            RegisterEditCommands(false);
            FrameworkElement view = sender as FrameworkElement;
            if (_easyModeEventHelper != null && view != null)
            {
                _easyModeEventHelper.DetachUIEvent(view);
            }
        }

        /// <summary>
        /// The storyboard's detection menu items (music, commercial, scene, beat, beat readjust) run
        /// through EasyModeDetectionCommandHelper on this model while its view is loaded.
        /// </summary>
        private void RegisterDetectionCommands(bool register)
        {
            RegisterDetectionCommand(GeneralCommands.OpenMusicDetectionCommand, EasyModeDetectionCommandHelper.DetectionType.Music, register);
            RegisterDetectionCommand(GeneralCommands.OpenCommercialDetectionCommand, EasyModeDetectionCommandHelper.DetectionType.Commerical, register);
            RegisterDetectionCommand(GeneralCommands.OpenSceneDetectionCommand, EasyModeDetectionCommandHelper.DetectionType.Scene, register);
            RegisterDetectionCommand(GeneralCommands.OpenBeatDetectionCommand, EasyModeDetectionCommandHelper.DetectionType.Beat, register);
            RegisterDetectionCommand(EasyModeCommands.BeatDetectReadjustCommand, EasyModeDetectionCommandHelper.DetectionType.BeatReadjust, register);
        }

        private void RegisterDetectionCommand(CompositeCommand command, EasyModeDetectionCommandHelper.DetectionType type, bool register)
        {
            if (!register)
            {
                command.UnregisterCommand(GetHashCode());
                return;
            }
            command.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                param => EasyModeDetectionCommandHelper.Execute(type, this),
                param => EasyModeDetectionCommandHelper.CanExecute(type, this)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (TreeViewItemViewModel track in Children)
                {
                    track.Dispose();
                }
                _selectedItems.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
