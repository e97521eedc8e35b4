using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using SelleVan.Preview.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The preview panel's view model: the main player of the movie being edited (play, pause,
    /// seek and shuttle over the current timeline), the items drawn over the preview frame with
    /// their selection, the guide lines and safe area, and the tilt-shift overlay.
    /// Positions are in frames of the timeline.
    /// </summary>
    public class PreviewViewModel : TreeViewItemViewModel, IPreviewView
    {
        private readonly ObservableCollection<ItemPreviewViewModel> _previewItems = new ObservableCollection<ItemPreviewViewModel>();
        private readonly ObservableCollection<ItemPreviewViewModel> _selectablePreviewItems = new ObservableCollection<ItemPreviewViewModel>();
        private readonly ObservableCollection<GuideLine> _guideLines = new ObservableCollection<GuideLine>();
        private readonly List<ItemPreviewViewModel> _selectedItems = new List<ItemPreviewViewModel>();
        private Timeline _currentTimeline;
        private PreviewEventHelper _eventHelper;
        private PlaybackState _playbackState = PlaybackState.Stopped;
        private long _currentPlayPosition;
        private long _duration;
        private double _ratioValue = 16.0 / 9.0;
        private double _savedVolume = -1;
        private double _volume = 1.0;
        private double _shuttleFactor;
        private bool _isSeeking;
        private PlaybackState _stateBeforeSeek;
        private bool _isSnapToGuide;
        private bool _isSnapToObject;
        private bool _isFullScreen;
        private FrameworkElement _playbackView;
        private SamplePlayer _player;
        private bool _isPlayerLoaded;
        private string _playbackError;
        private FrameworkElement _fullScreenPlayer;
        private FullScreenPlayerWindow _fullScreenWindow;
        private bool _tiltShiftSelectedOnly;
        private EffectItemViewModel _tiltShiftEffectItem;
        private double _tiltShiftAngle;
        private double _tiltShiftDistanceA;
        private double _tiltShiftDistanceB;
        private double _tiltShiftOvalCenterValueX = 0.5;
        private double _tiltShiftOvalCenterValueY = 0.5;
        private double _tiltShiftOvalInsideValueX;
        private double _tiltShiftOvalInsideValueY;
        private double _tiltShiftOvalOutsideValueX;
        private double _tiltShiftOvalOutsideValueY;

        public PreviewViewModel(TreeViewItemViewModel parent)
            : base(parent)
        {
            RegisterCommand();
        }

        /// <summary>
        /// Joins the preview commands of the taskbar buttons and the editing view's keys to this
        /// player, under this instance's hash code; the last preview created takes them over.
        /// </summary>
        private void RegisterCommand()
        {
            PreviewCommands.PlayCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate(object param) { Play(); }));
            PreviewCommands.PauseCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate(object param) { Pause(); }));
            PreviewCommands.PlayPauseCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    if (PlaybackState == PlaybackState.Running)
                    {
                        Pause();
                    }
                    else
                    {
                        Play();
                    }
                }));
            // Stop leaves the play head at the beginning, so Enter (stop, then play) starts over.
            PreviewCommands.StopCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate(object param) { Pause(); Seek(0); }));
            // The frame buttons pass -1 or 1.
            PreviewCommands.SeekFrameCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    if ((long)param < 0)
                    {
                        SeekToPreviousFrame();
                    }
                    else
                    {
                        SeekToNextFrame();
                    }
                },
                delegate(object param)
                {
                    return param is long;
                }));
            PreviewCommands.JumpToFirstFrameCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate(object param) { Seek(0); }));
            PreviewCommands.JumpToLastFrameCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate(object param) { Seek(TotalDuration - 1); }));
            PreviewCommands.SetSafeAreaCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate(object param) { IsSafeAreaVisible = !IsSafeAreaVisible; }));
            PreviewCommands.SetRulersCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate(object param) { IsRulerVisible = !IsRulerVisible; }));
            PreviewCommands.FullScreenCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate(object param) { SwitchToFullScreen(); }));
            PreviewCommands.JumpToNextCutCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate(object param) { Seek(FindCut(true)); }));
            PreviewCommands.JumpToPreviousCutCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate(object param) { Seek(FindCut(false)); }));
        }

        #region IPreviewView Members

        public PreviewViewModel MainPlayback
        {
            get { return this; }
        }

        /// <summary>
        /// Set by the player that shows the movie when it renders in the background.
        /// </summary>
        public IBackgroundRender BGRendering { get; set; }

        public void ClearPreviewSelection()
        {
            ClearSelectedItem();
        }

        #endregion

        #region Player

        /// <summary>
        /// Hooks the mouse, slider and tilt-shift handling of the panel to this view model once the
        /// panel is shown (PlaybackPanel calls it when loaded).
        /// </summary>
        public void AttachView(FrameworkElement controller, FrameworkElement playback)
        {
            _playbackView = playback;
            Border slot = playback.FindName("SamplePlayer") as Border;
            if (_player == null && slot != null && slot.Child is SamplePlayer)
            {
                _player = (SamplePlayer)slot.Child;
                _player.PlaybackEventChanged += Player_PlaybackEventChanged;
            }
            if (_eventHelper == null)
            {
                _eventHelper = new PreviewEventHelper(this, controller, playback);
                _eventHelper.AttachUI();
            }
        }

        public PreviewEventHelper EventHelper
        {
            get { return _eventHelper; }
        }

        internal History History
        {
            get { return EditingViewSolution.Current != null ? EditingViewSolution.Current.History : null; }
        }

        public Timeline CurrentTimeline
        {
            get { return _currentTimeline; }
        }

        public PlaybackState PlaybackState
        {
            get { return _playbackState; }
            private set
            {
                if (_playbackState != value)
                {
                    _playbackState = value;
                    OnPropertyChanged("PlaybackState");
                    EditingSolution.GetEvent<PlaybackStateChangedEvent>().Publish(new PlaybackStateChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Length of the current timeline in frames.
        /// </summary>
        public long Duration
        {
            get { return _duration; }
        }

        public long TotalDuration
        {
            get { return _duration; }
        }

        public long CurrentPlayPosition
        {
            get { return _currentPlayPosition; }
            private set
            {
                long position = value < 0 ? 0 : (value > _duration ? _duration : value);
                if (_currentPlayPosition != position)
                {
                    _currentPlayPosition = position;
                    OnPropertyChanged("CurrentPlayPosition");
                }
            }
        }

        public double Volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
                OnPropertyChanged("Volume");
            }
        }

        public double ShuttleFactor
        {
            get { return _shuttleFactor; }
        }

        public bool IsFullScreen
        {
            get { return _isFullScreen; }
        }

        /// <summary>
        /// Takes the movie being edited (and its length) again after the timeline changed.
        /// </summary>
        public void UpdateCurrentTimeline(bool bFlush, bool bRebuildTimeline = false)
        {
            _currentTimeline = EditingViewSolution.Current != null ? EditingViewSolution.Current.Movie as Timeline : null;
            _duration = _currentTimeline != null ? _currentTimeline.Duration : 0;
            _isPlayerLoaded = false;
            OnPropertyChanged("Duration");
            OnPropertyChanged("TotalDuration");
            CurrentPlayPosition = _currentPlayPosition;
            if (bFlush)
            {
                Flush();
            }
        }

        /// <summary>
        /// Nothing is played past the end: at the end the play head starts over from the beginning.
        /// </summary>
        public void Play()
        {
            if (_currentTimeline == null)
            {
                UpdateCurrentTimeline(false);
            }
            if (_duration <= 0)
            {
                return;
            }
            if (_currentPlayPosition >= _duration)
            {
                CurrentPlayPosition = 0;
            }
            if (!LoadPlayer())
            {
                return;
            }
            PlaybackState = PlaybackState.Running;
            _player.Play();
        }

        public void Pause()
        {
            _shuttleFactor = 0;
            if (PlaybackState == PlaybackState.Running)
            {
                PlaybackState = PlaybackState.Paused;
                if (_isPlayerLoaded)
                {
                    _player.Pause();
                }
            }
        }

        /// <summary>
        /// Hands the movie, built into the editing engine's timeline, to the player once after each
        /// change, at the play head. Where the engine can't build or play it, the preview stays
        /// stopped and says so (PlaybackError).
        /// </summary>
        private bool LoadPlayer()
        {
            if (_isPlayerLoaded || _player == null)
            {
                return _isPlayerLoaded;
            }
            try
            {
                _player.Load(_currentTimeline.ToTimelineCOM(), EditingViewSolution.Current.Setting.FrameRate.DoubleValue, true, string.Empty);
                _player.Seek(_currentPlayPosition, false);
                _isPlayerLoaded = true;
                PlaybackError = null;
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                NVTrace.ExceptionOutput(e);
                PlaybackError = Strings.GetString("EditingUI.PreviewCannotPlay");
            }
            return _isPlayerLoaded;
        }

        /// <summary>
        /// What the player reports: its position, the end of the movie, or that it failed to open
        /// or play the movie.
        /// </summary>
        private void Player_PlaybackEventChanged(object sender, PlaybackEventArgs e)
        {
            if (e.Event == PlaybackEvent.CurrentPositionUpdated && e.Data is long)
            {
                CurrentPlayPosition = (long)e.Data;
            }
            else if (e.Event == PlaybackEvent.MediaEnded)
            {
                // The player lets go of its graph at the end: the next play loads the movie again.
                _isPlayerLoaded = false;
                Pause();
            }
            else if (e.Event == PlaybackEvent.MediaFailed || e.Event == PlaybackEvent.OutOfMemory)
            {
                _isPlayerLoaded = false;
                PlaybackState = PlaybackState.Stopped;
                PlaybackError = Strings.GetString("EditingUI.PreviewCannotPlay");
            }
        }

        /// <summary>
        /// Why the movie can't be played, shown over the preview; null while it can.
        /// </summary>
        public string PlaybackError
        {
            get { return _playbackError; }
            private set
            {
                _playbackError = value;
                OnPropertyChanged("PlaybackError");
            }
        }

        /// <summary>
        /// The nearest start or end of a clip after (or before) the play head, on any track; the
        /// end (or the beginning) of the movie where there is none.
        /// </summary>
        public long FindCut(bool next)
        {
            long cut = next ? _duration : 0;
            if (_currentTimeline != null)
            {
                foreach (Track track in _currentTimeline.Tracks)
                {
                    foreach (VisualItem item in track.Items)
                    {
                        foreach (long edge in new long[] { item.StartTime, item.StartTime + item.Duration })
                        {
                            if (next ? (edge > _currentPlayPosition && edge < cut) : (edge < _currentPlayPosition && edge > cut))
                            {
                                cut = edge;
                            }
                        }
                    }
                }
            }
            return cut;
        }

        public void Seek(long position)
        {
            Seek(position, false);
        }

        public void Seek(long position, bool async)
        {
            CurrentPlayPosition = position;
            if (_isPlayerLoaded)
            {
                _player.Seek(_currentPlayPosition, async);
            }
        }

        public void SeekToNextFrame()
        {
            Pause();
            CurrentPlayPosition = _currentPlayPosition + 1;
        }

        public void SeekToPreviousFrame()
        {
            Pause();
            CurrentPlayPosition = _currentPlayPosition - 1;
        }

        public void StartSeek()
        {
            _isSeeking = true;
            _stateBeforeSeek = PlaybackState;
            Pause();
        }

        public void FinishSeek()
        {
            if (_isSeeking && _stateBeforeSeek == PlaybackState.Running)
            {
                Play();
            }
            _isSeeking = false;
        }

        public void Shuttle(double factor)
        {
            _shuttleFactor = factor;
            if (factor == 0)
            {
                Pause();
            }
            else
            {
                PlaybackState = PlaybackState.Running;
            }
        }

        public void FinishShuttle()
        {
            Pause();
        }

        public void Refresh()
        {
            OnPropertyChanged("CurrentPlayPosition");
        }

        public void Flush()
        {
            UpdatePreviewItems();
            Refresh();
        }

        /// <summary>
        /// The shuttle wheel mutes the sound while it runs; the volume comes back afterwards.
        /// </summary>
        public void SaveVolume()
        {
            if (_savedVolume < 0)
            {
                _savedVolume = _volume;
                Volume = 0;
            }
        }

        public void RestoreVolume()
        {
            if (_savedVolume >= 0)
            {
                Volume = _savedVolume;
                _savedVolume = -1;
            }
        }

        /// <summary>
        /// Moves the player out of the panel's "SamplePlayer" border into a full-screen window, on
        /// another screen when the preview settings ask for the extended mode.
        /// </summary>
        public void SwitchToFullScreen()
        {
            Border slot = _playbackView != null ? _playbackView.FindName("SamplePlayer") as Border : null;
            if (_fullScreenWindow != null || slot == null)
            {
                return;
            }
            _fullScreenPlayer = slot.Child as FrameworkElement;
            slot.Child = null;
            _fullScreenWindow = new FullScreenPlayerWindow(this, _fullScreenPlayer, AppSolution.Configuration.Preview.FullScreenMode == FullScreenMode.FullScreenExtend);
            _fullScreenWindow.Closed += FullScreenWindow_Closed;
            _fullScreenWindow.Show();
            _isFullScreen = true;
            OnPropertyChanged("IsFullScreen");
        }

        /// <summary>
        /// The full-screen window asks for this (Escape, F11, double click, switch-back button);
        /// closing it gives the player back to the panel.
        /// </summary>
        public void SwitchToNormal()
        {
            if (_fullScreenWindow != null)
            {
                _fullScreenWindow.Close();
            }
        }

        /// <summary>
        /// The window let go of the player while closing; it goes back into the panel's border.
        /// </summary>
        private void FullScreenWindow_Closed(object sender, EventArgs e)
        {
            _fullScreenWindow.Closed -= FullScreenWindow_Closed;
            _fullScreenWindow = null;
            (_playbackView.FindName("SamplePlayer") as Border).Child = _fullScreenPlayer;
            _fullScreenPlayer = null;
            _isFullScreen = false;
            OnPropertyChanged("IsFullScreen");
        }

        /// <summary>
        /// The hardware decoding setting changed: the player has to be opened again.
        /// </summary>
        public void UpdateHWAState()
        {
            Pause();
            UpdateCurrentTimeline(true);
        }

        #endregion

        #region Items over the preview

        public ObservableCollection<ItemPreviewViewModel> PreviewItems
        {
            get { return _previewItems; }
        }

        public ObservableCollection<ItemPreviewViewModel> SelectablePreviewItems
        {
            get { return _selectablePreviewItems; }
        }

        /// <summary>
        /// Width to height of the movie.
        /// </summary>
        public double RatioValue
        {
            get { return _ratioValue; }
            set
            {
                if (_ratioValue != value)
                {
                    _ratioValue = value;
                    OnPropertyChanged("RatioValue");
                }
            }
        }

        /// <summary>
        /// Shows the visual source items that lie under the play head (an audio clip has no place
        /// on the frame). An item still there keeps its view model, and so its view and selection;
        /// the view models of the items gone are disposed.
        /// </summary>
        public void UpdatePreviewItems()
        {
            List<ItemPreviewViewModel> items = new List<ItemPreviewViewModel>();
            if (_currentTimeline != null)
            {
                foreach (Track track in _currentTimeline.Tracks)
                {
                    foreach (VisualItem item in track.Items)
                    {
                        SourceItem source = item as SourceItem;
                        if (source != null && !(source is AudioItem) && source.StartTime <= _currentPlayPosition && _currentPlayPosition < source.StartTime + source.Duration)
                        {
                            ItemPreviewViewModel kept = null;
                            foreach (ItemPreviewViewModel previewItem in _previewItems)
                            {
                                if (previewItem.Model == source)
                                {
                                    kept = previewItem;
                                    break;
                                }
                            }
                            items.Add(kept ?? new ItemPreviewViewModel(source, track, this));
                        }
                    }
                }
            }

            for (int i = _previewItems.Count - 1; i >= 0; i--)
            {
                ItemPreviewViewModel gone = _previewItems[i];
                if (!items.Contains(gone))
                {
                    _previewItems.RemoveAt(i);
                    gone.IsSelected = false;
                    gone.Dispose();
                }
            }
            for (int i = 0; i < items.Count; i++)
            {
                int at = _previewItems.IndexOf(items[i]);
                if (at < 0)
                {
                    _previewItems.Insert(i, items[i]);
                }
                else if (at != i)
                {
                    _previewItems.Move(at, i);
                }
            }

            _selectedItems.RemoveAll(selected => !_previewItems.Contains(selected));
            NotifySelectableChanged();
        }

        public void RefreshSelectedItem(ItemPreviewViewModel item)
        {
            foreach (ItemPreviewViewModel selected in _selectedItems)
            {
                if (selected != item)
                {
                    selected.IsSelected = false;
                }
            }
            _selectedItems.Clear();
            if (item != null)
            {
                _selectedItems.Add(item);
                item.IsSelected = true;
            }
            OnPropertyChanged("SelectedItems");
        }

        public IList<ItemPreviewViewModel> SelectedItems
        {
            get { return _selectedItems.AsReadOnly(); }
        }

        public bool ContainsSelectedItem(IEnumerable<ItemPreviewViewModel> items)
        {
            foreach (ItemPreviewViewModel item in items)
            {
                if (_selectedItems.Contains(item))
                {
                    return true;
                }
            }
            return false;
        }

        public void ClearSelectedItem()
        {
            if (_selectedItems.Count > 0)
            {
                foreach (ItemPreviewViewModel selected in _selectedItems)
                {
                    selected.IsSelected = false;
                }
                _selectedItems.Clear();
                OnPropertyChanged("SelectedItems");
            }
        }

        public void NotifySelectableChanged()
        {
            OnPropertyChanged("SelectablePreviewItems");
        }

        #endregion

        #region Guide lines and safe area

        public ObservableCollection<GuideLine> GuideLines
        {
            get { return _guideLines; }
        }

        public void RemoveGuideLine(GuideLine guideLine)
        {
            _guideLines.Remove(guideLine);
        }

        /// <summary>
        /// The guide lines, rulers and safe area are shown as the preview settings say, and kept
        /// there.
        /// </summary>
        public bool IsGuideLineVisible
        {
            get { return AppSolution.Configuration.Preview.IsGuidelineVisible; }
            set { AppSolution.Configuration.Preview.IsGuidelineVisible = value; OnPropertyChanged("IsGuideLineVisible"); }
        }

        public bool IsRulerVisible
        {
            get { return AppSolution.Configuration.Preview.IsRulerVisible; }
            set { AppSolution.Configuration.Preview.IsRulerVisible = value; OnPropertyChanged("IsRulerVisible"); }
        }

        public bool IsSafeAreaVisible
        {
            get { return AppSolution.Configuration.Preview.IsSafeAreaVisible; }
            set { AppSolution.Configuration.Preview.IsSafeAreaVisible = value; OnPropertyChanged("IsSafeAreaVisible"); }
        }

        public bool IsSnapToGuide
        {
            get { return _isSnapToGuide; }
            set { _isSnapToGuide = value; OnPropertyChanged("IsSnapToGuide"); }
        }

        public bool IsSnapToObject
        {
            get { return _isSnapToObject; }
            set { _isSnapToObject = value; OnPropertyChanged("IsSnapToObject"); }
        }

        #endregion

        #region Tilt shift

        /// <summary>
        /// The tilt-shift effect whose area is edited over the preview, or null.
        /// </summary>
        public EffectItemViewModel TiltShiftEffectItem
        {
            get { return _tiltShiftEffectItem; }
            set { _tiltShiftEffectItem = value; OnPropertyChanged("TiltShiftEffectItem"); }
        }

        public bool TiltShiftSelectedOnly
        {
            get { return _tiltShiftSelectedOnly; }
            set { _tiltShiftSelectedOnly = value; OnPropertyChanged("TiltShiftSelectedOnly"); }
        }

        public double TiltShiftAngle
        {
            get { return _tiltShiftAngle; }
            set { _tiltShiftAngle = value; OnPropertyChanged("TiltShiftAngle"); }
        }

        public double TiltShiftDistanceA
        {
            get { return _tiltShiftDistanceA; }
            set { _tiltShiftDistanceA = value; OnPropertyChanged("TiltShiftDistanceA"); }
        }

        public double TiltShiftDistanceB
        {
            get { return _tiltShiftDistanceB; }
            set { _tiltShiftDistanceB = value; OnPropertyChanged("TiltShiftDistanceB"); }
        }

        public double TiltShiftOvalCenterValueX
        {
            get { return _tiltShiftOvalCenterValueX; }
            set { _tiltShiftOvalCenterValueX = value; OnPropertyChanged("TiltShiftOvalCenterValueX"); }
        }

        public double TiltShiftOvalCenterValueY
        {
            get { return _tiltShiftOvalCenterValueY; }
            set { _tiltShiftOvalCenterValueY = value; OnPropertyChanged("TiltShiftOvalCenterValueY"); }
        }

        public double TiltShiftOvalInsideValueX
        {
            get { return _tiltShiftOvalInsideValueX; }
            set { _tiltShiftOvalInsideValueX = value; OnPropertyChanged("TiltShiftOvalInsideValueX"); }
        }

        public double TiltShiftOvalInsideValueY
        {
            get { return _tiltShiftOvalInsideValueY; }
            set { _tiltShiftOvalInsideValueY = value; OnPropertyChanged("TiltShiftOvalInsideValueY"); }
        }

        public double TiltShiftOvalOutsideValueX
        {
            get { return _tiltShiftOvalOutsideValueX; }
            set { _tiltShiftOvalOutsideValueX = value; OnPropertyChanged("TiltShiftOvalOutsideValueX"); }
        }

        public double TiltShiftOvalOutsideValueY
        {
            get { return _tiltShiftOvalOutsideValueY; }
            set { _tiltShiftOvalOutsideValueY = value; OnPropertyChanged("TiltShiftOvalOutsideValueY"); }
        }

        #endregion
    }
}
