/*
 * Builds and tears down the timeline view model that mirrors a Timeline model for the editing UI.
 * The constructor creates one track view model per model track and one chapter marker view model
 * per chapter. It then attaches handlers to the model's collections, property changes, timeline
 * changes and limit events, and subscribes to solution-wide editing events. The collection
 * handlers keep Children and _chapterMarkers aligned index by index with the model collections.
 * Dispose detaches the same handlers and disposes every child. A few helpers keep ZoomBarValue
 * between MinZoom and 0.
 */
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.EditingUI;
using SelleVan.Editing;
using SelleVan.Editing.Interface;
using SelleVan.MovieOption.Interface;
using SelleVan.NVResources;
using SelleVan.Preview.Interface;
using SelleVan.Utilities.UndoRedo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    public partial class TimelineViewModel : TreeViewItemViewModel, IMagneticObject<long>, SelleVan.Movie.Interface.IMovieView
    {
        private TrackHeight _height = TrackHeight.Medium;
        private long _timelinePosBeforeAudioRecording = -1;
        private bool _isMagnetSelected = true;
        private readonly Timeline _model;
        private List<SourceItemViewModel> _linkedItems;
        private ObservableCollection<VisualItemViewModel> _selectItems;
        /// <summary>
        /// Copy buffer grouping copied items by the track view model they came from; it is emptied
        /// in Dispose along with the keyframe buffer.
        /// </summary>
        private Dictionary<TrackViewModel, List<VisualItem>> _copyItems;
        private IDictionary<EffectItem, IList<KeyFrame>> _copyKeyframes;
        private CopyFormat _copyFormat;
        private long _leftCopyTime;
        private bool _isLoaded;
        private const int InfoLiftTime = 10;
        private ObservableCollection<ChapterMarkerViewModel> _chapterMarkers;
        internal ChapterManager chapterManager;
        internal long preCurrentTime = -1;
        private AdvSlideshowMusicFit _musicFit = new AdvSlideshowMusicFit();
        private MagnetHelper _magnetHelper;
        private ToolGroupBox _toolGroup;
        private Adorner timelineStartAdorner;
        private Adorner timeCursorAdorner;
        private Adorner markInAdorner;
        private Adorner markOutAdorner;
        private List<MenuItemSource> _addTrackActions;
        private TimelineEventHelper _tlEventHelper;
        
        internal TimeBarEventHelper _tbHelper;
        private FrameworkElement timelineCtrl;
        private ScrollViewer _timelineScrollViewer;
        private bool _isSpeedChanging;
        private long _speedChangingPosition;
        private bool isOverwritePipDlgShowing;
        private long viewTime;
        private bool isInitZoom;
        private bool isTimeCursorVisible;
        private SaveTemplateDialog _templateDlg;
        private bool _isCopyTemplate;
        internal bool isSlidingZoom;
        internal bool isKeepTimeCursorMiddle;
        private ISet<string> _tlFileList;
        private int _tlVideoFiles;
        private int _tlPictureFiles;
        private int _tlAudioFiles;
        private VisualItem _placeholderItem;
        private double _placeholderAspectRatio;
        private MediaDataViewModel _placeholderMediadataVM;
        private TrackOperateMode _pasteMode;
        internal int AddingAsynItemCount;
        private double _viewHorizontalOffset;
        private double _viewViewportWidth;
        private ScrollViewer _viewportMirrorSource;

        /// <summary>
        /// Each read of this property builds a new DelegateCommand that wraps OnTimelineLoaded;
        /// UnLoadedCommand below does the same for OnTimelineUnLoaded.
        /// </summary>
        public ICommand LoadedCommand => new DelegateCommand<object>(new Action<object>(this.OnTimelineLoaded));

        public ICommand UnLoadedCommand => new DelegateCommand<object>(new Action<object>(this.OnTimelineUnLoaded));

        /// <summary>
        /// The base is given null, so this view model is a root with no parent item; the tracks
        /// become its Children.
        /// </summary>
        public TimelineViewModel(Timeline timeline)
          : base(null)
        {
            this._model = timeline;
            this.chapterManager = this._model.ChapterManager;
            this._chapterMarkers = new ObservableCollection<ChapterMarkerViewModel>();
            this._linkedItems = new List<SourceItemViewModel>();
            this._selectItems = new ObservableCollection<VisualItemViewModel>();
            this._copyItems = new Dictionary<TrackViewModel, List<VisualItem>>();
            this._copyKeyframes = new Dictionary<EffectItem, IList<KeyFrame>>();
            // Builds the three add-track menu entries; they share one command and differ only in
            // the AddTrackType parameter.
            this._addTrackActions = new List<MenuItemSource>();
            this._addTrackActions.Add(new MenuItemSource(false)
            {
                Header = Strings.EditingUIAddTrackMenuAV,
                Command = TimelineCommands.AddTrackCommand,
                CommandParameter = AddTrackType.VideoAudio
            });
            this._addTrackActions.Add(new MenuItemSource(false)
            {
                Header = Strings.EditingUIAddTrackMenuVideo,
                Command = TimelineCommands.AddTrackCommand,
                CommandParameter = AddTrackType.Video
            });
            this._addTrackActions.Add(new MenuItemSource(false)
            {
                Header = Strings.EditingUIAddTrackMenuAudio,
                Command = TimelineCommands.AddTrackCommand,
                CommandParameter = AddTrackType.Audio
            });
            // A change in chapter ranges only refreshes marker status; adding or removing markers
            // goes through the chapter collection handler below.
            this.chapterManager.ChapterRangeChanged += new ChapterRangeChangeHandler(this.ChapterManager_ChapterRangeChanged);
            // Children are filled in model order, so Children[i] matches ReadOnlyTracks[i]; the
            // index-based collection handler depends on this.
            foreach (Track readOnlyTrack in timeline.ReadOnlyTracks)
                this.Children.Add(ViewModelCreater.CreateTrackViewModel(readOnlyTrack, this));
            ((INotifyCollectionChanged) timeline.ReadOnlyTracks).CollectionChanged += new NotifyCollectionChangedEventHandler(this.TimelineViewModel_CollectionChanged);
            // As with tracks, _chapterMarkers[i] matches chapterManager.ReadOnlyItems[i], so later
            // Insert and RemoveAt calls use the event indexes directly.
            foreach (Chapter readOnlyItem in this.chapterManager.ReadOnlyItems)
                this._chapterMarkers.Add(new ChapterMarkerViewModel(readOnlyItem, this));
            ((INotifyCollectionChanged) this.chapterManager.ReadOnlyItems).CollectionChanged += new NotifyCollectionChangedEventHandler(this.TimelineViewModel_ChapterCollectionChanged);
            this.TrackHeight = TrackHeight.Medium;
            // Height starts from the model; later "Height" property notifications copy it again in
            // timeline_PropertyChanged.
            this.Height = timeline.Height;
            ((SelleVan.Common.DataModel) timeline).PropertyChanged += new PropertyChangedEventHandler(this.timeline_PropertyChanged);
            timeline.TimelineChanged += new TimelineChangedEventHandler(this.timeline_TimelineChanged);
            // The handler is static because it only shows a message and reads no instance state.
            timeline.OutOfLimitationObjectsHandler += new EventHandler(TimelineViewModel.timeline_OutOfLimitationObjects);
            EditingSolution.GetEvent<EditingStatusChangedEvent>().Subscribe(new Action<EditingStatusChangedEventArgs>(this.HistoryPropertyChanged));
            EditingSolution.GetEvent<TimelineActionEvent>().Subscribe(new Action<TimelineActionEventArgs>(this.HandleTimelineActionEvent), true);
            EditingSolution.GetEvent<PlaybackTimeChangedEvent>().Subscribe(new Action<PlaybackTimeChangedEventArgs>(this.HandlePlaybackTimeChangedAction));
            EditingSolution.GetEvent<MovieOptionChangedEvent>().Subscribe(new Action<MovieOptionChangedEventArgs>(this.HandleMovieOptionChangedEvent));
            EditingSolution.GetEvent<AssetDeleteEvent>().Subscribe(new Action<AssetDeleteEventArgs>(this.HandleAssetDeleteEvent));
            EditingSolution.GetEvent<AssetChangedEvent>().Subscribe(new Action<AssetChangedEventArgs>(this.HandleAssetChangedEvent));
            EditingSolution.GetEvent<PropertyValueChangeEvent>().Subscribe(new Action<PropertyValueChangeEventArgs>(this.HandlePropertyChangedEvent));
            if (this._selectItems != null)
                this._selectItems.CollectionChanged += new NotifyCollectionChangedEventHandler(this.SelectItems_CollectionChanged);
            // The background-rendering indicator flag is read once from configuration at
            // construction.
            this.ShowProgressiveBackgroundRenderingIndicator = EditingSolution.Configuration.BGRendering.ShowIndicator;
        }

        /// <summary>
        /// Releases in roughly the reverse of construction: children, selection, model handlers,
        /// chapter handlers, solution events, then the local buffers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs from the last index down so that each RemoveAt leaves the lower indexes
                // still to be visited unchanged.
                for (int index = this.Children.Count - 1; index >= 0; --index)
                {
                    this.Children[index].Dispose();
                    this.Children.RemoveAt(index);
                }
                if (this._selectItems != null)
                {
                    this._selectItems.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.SelectItems_CollectionChanged);
                    // Selection is cleared after its CollectionChanged handler is detached, so the
                    // clearing does not reach SelectItems_CollectionChanged.
                    this.ClearAllSelectors();
                }
                // The chapter collection handler is removed inside this check because
                // chapterManager was taken from the model in the constructor.
                if (this._model != null)
                {
                    ((SelleVan.Common.DataModel) this._model).PropertyChanged -= new PropertyChangedEventHandler(this.timeline_PropertyChanged);
                    this._model.TimelineChanged -= new TimelineChangedEventHandler(this.timeline_TimelineChanged);
                    this._model.OutOfLimitationObjectsHandler -= new EventHandler(TimelineViewModel.timeline_OutOfLimitationObjects);
                    ((INotifyCollectionChanged) this._model.ReadOnlyTracks).CollectionChanged -= new NotifyCollectionChangedEventHandler(this.TimelineViewModel_CollectionChanged);
                    ((INotifyCollectionChanged) this.chapterManager.ReadOnlyItems).CollectionChanged -= new NotifyCollectionChangedEventHandler(this.TimelineViewModel_ChapterCollectionChanged);
                }
                if (this.chapterManager != null)
                    this.chapterManager.ChapterRangeChanged -= new ChapterRangeChangeHandler(this.ChapterManager_ChapterRangeChanged);
                // Each Unsubscribe passes a new delegate over the same instance method, which
                // compares equal to the one given at Subscribe.
                EditingSolution.GetEvent<EditingStatusChangedEvent>().Unsubscribe(new Action<EditingStatusChangedEventArgs>(this.HistoryPropertyChanged));
                EditingSolution.GetEvent<TimelineActionEvent>().Unsubscribe(new Action<TimelineActionEventArgs>(this.HandleTimelineActionEvent));
                EditingSolution.GetEvent<PlaybackTimeChangedEvent>().Unsubscribe(new Action<PlaybackTimeChangedEventArgs>(this.HandlePlaybackTimeChangedAction));
                EditingSolution.GetEvent<MovieOptionChangedEvent>().Unsubscribe(new Action<MovieOptionChangedEventArgs>(this.HandleMovieOptionChangedEvent));
                EditingSolution.GetEvent<AssetDeleteEvent>().Unsubscribe(new Action<AssetDeleteEventArgs>(this.HandleAssetDeleteEvent));
                EditingSolution.GetEvent<AssetChangedEvent>().Unsubscribe(new Action<AssetChangedEventArgs>(this.HandleAssetChangedEvent));
                EditingSolution.GetEvent<PropertyValueChangeEvent>().Unsubscribe(new Action<PropertyValueChangeEventArgs>(this.HandlePropertyChangedEvent));
                foreach (ViewModeBase chapterMarker in this._chapterMarkers)
                    chapterMarker.Dispose();
                this._chapterMarkers.Clear();
                this._linkedItems.Clear();
                this._copyItems.Clear();
                this._copyKeyframes.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Selection commands are refreshed only when undo or redo finishes and the status returns
        /// to Normal; every other status change is ignored.
        /// </summary>
        private void HistoryPropertyChanged(EditingStatusChangedEventArgs e)
        {
            if (e.OldStatus != EditingStatus.UndoRedoing || e.NewStatus != EditingStatus.Normal)
                return;
            this.UpdateSelectionCommands();
        }

        /// <summary>
        /// Keeps Children in step with the model's track list. Add and Replace handle only the
        /// first new item and insert it at NewStartingIndex, so a track added at model index 2
        /// becomes Children[2].
        /// </summary>
        private void TimelineViewModel_CollectionChanged(
          object sender,
          NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count <= 0)
                        break;
                    TrackViewModel addedTrack = ViewModelCreater.CreateTrackViewModel(e.NewItems[0] as Track, this);
                    // New tracks take the timeline's current TrackHeight so they match the
                    // existing rows.
                    addedTrack.Height = this.TrackHeight;
                    this.Children.Insert(e.NewStartingIndex, addedTrack);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The bounds check skips removals whose index is already past the end of
                    // Children, so RemoveAt does not throw.
                    if (e.OldItems.Count <= 0 || e.OldStartingIndex >= this.Children.Count)
                        break;
                    this.Children[e.OldStartingIndex].Dispose();
                    this.Children.RemoveAt(e.OldStartingIndex);
                    break;
                // Replace is a removal at the old index followed by an insertion at the new one,
                // with the old view model disposed first.
                case NotifyCollectionChangedAction.Replace:
                    if (e.OldItems.Count > 0 && e.OldStartingIndex < this.Children.Count)
                    {
                        this.Children[e.OldStartingIndex].Dispose();
                        this.Children.RemoveAt(e.OldStartingIndex);
                    }
                    if (e.NewItems.Count <= 0)
                        break;
                    TrackViewModel replacingTrack = ViewModelCreater.CreateTrackViewModel(e.NewItems[0] as Track, this);
                    replacingTrack.Height = this.TrackHeight;
                    this.Children.Insert(e.NewStartingIndex, replacingTrack);
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Moves are only logged, so Children keeps its previous order after a track
                    // move.
                    NVTrace.ErrorOutput("[TimeLineViewModel] TimelineTracks NotifyCollectionChangedAction.Move");
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset disposes and removes every track view model from the end; nothing is
                    // rebuilt here, and new tracks come back through later Add events.
                    for (int index = this.Children.Count - 1; index >= 0; --index)
                    {
                        this.Children[index].Dispose();
                        this.Children.RemoveAt(index);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same index-for-index mirroring as for tracks, applied to chapter markers.
        /// </summary>
        private void TimelineViewModel_ChapterCollectionChanged(
          object sender,
          NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count <= 0)
                        break;
                    ChapterMarkerViewModel chapterMarkerViewModel = new ChapterMarkerViewModel(e.NewItems[0] as Chapter, this);
                    this._chapterMarkers.Insert(e.NewStartingIndex, chapterMarkerViewModel);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Guards against an OldStartingIndex that _chapterMarkers no longer reaches.
                    if (e.OldItems.Count <= 0 || e.OldStartingIndex >= this._chapterMarkers.Count)
                        break;
                    this._chapterMarkers[e.OldStartingIndex].Dispose();
                    this._chapterMarkers.RemoveAt(e.OldStartingIndex);
                    break;
                // Replace and Move are only logged, so markers are not updated for those changes.
                case NotifyCollectionChangedAction.Replace:
                    NVTrace.ErrorOutput("[TimeLineViewModel] ChapterMarkers NotifyCollectionChangedAction.Replace");
                    break;
                case NotifyCollectionChangedAction.Move:
                    NVTrace.ErrorOutput("[TimeLineViewModel] ChapterMarkers NotifyCollectionChangedAction.Move");
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // An empty marker list makes Reset a no-op.
                    if (this._chapterMarkers.Count <= 0)
                        break;
                    foreach (ViewModeBase chapterMarker in this._chapterMarkers)
                        chapterMarker.Dispose();
                    this._chapterMarkers.Clear();
                    break;
            }
        }

        /// <summary>
        /// Each property notification from the model is raised again under the same name on this
        /// view model, so bindings to forwarded properties refresh.
        /// </summary>
        private void timeline_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);
            if (string.Equals(e.PropertyName, "Height"))
                this.Height = this._model.Height;
            // The remaining steps run only for DurationWithInvisilbleItems and only once
            // TimelineEventHelper exists.
            if (!string.Equals(e.PropertyName, "DurationWithInvisilbleItems") || this.TimelineEventHelper == null)
                return;
            // The scrollable length is derived from the duration and frame rate. If the time
            // cursor now lies past it, as after content is deleted from the end, CurrentTime is
            // pulled back to it. The zoom bar is then updated for the new length.
            long scrollViewerTime = TimeLineConstant.GetScrollViewerTime(this.DurationWithInvisilbleItems, this.FrameRate);
            if (scrollViewerTime < this.CurrentTime)
                this.CurrentTime = scrollViewerTime;
            this.TimelineEventHelper.UpdateZoomBar();
        }

        /// <summary>
        /// Shows a bold caption above a wrapped message, 20 units below it, with a single Close
        /// button and the Hand icon.
        /// </summary>
        private static void timeline_OutOfLimitationObjects(object sender, EventArgs e)
        {
            MessageBox.Show((object) new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical,
                Children = {
          new TextBlock()
          {
            Text = Strings.GetString("Vision.OutOfMemoryCaption"),
            FontSize = 14.0,
            FontWeight = FontWeights.Bold,
            TextWrapping = TextWrapping.Wrap
          },
          new TextBlock()
          {
            Text = Strings.GetString("Vision.OutOfMemoryMessage"),
            Margin = new Thickness(0.0, 20.0, 0.0, 0.0),
            TextWrapping = TextWrapping.Wrap
          }
        }
            }, (string) null, MessageBoxButtons.Close, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Timeline changes during undo or redo are ignored, and so is any type other than the two
        /// handled here.
        /// </summary>
        private void timeline_TimelineChanged(object sender, TimelineChangedEventArgs e)
        {
            if (this.UndoHistory.IsInUndoRedo)
                return;
            if (TimelineChangeAction.timelineVersionChanged == e.Type)
            {
                // While a speed change is in progress, version changes do not refresh playback.
                if (this._isSpeedChanging)
                    return;
                EditingViewSolution.PreivewView.MainPlayback.Refresh();
            }
            else
            {
                if (TimelineChangeAction.trackVisibilityChanged != e.Type)
                    return;
                // A visibility change pauses playback before refreshing it.
                EditingViewSolution.PreivewView.MainPlayback.Pause();
                EditingViewSolution.PreivewView.MainPlayback.Refresh();
            }
        }

        /// <summary>
        /// Converts the cursor frame count to a duration at the old rate and back to frames at the
        /// new rate. If those helpers convert exactly, frame 60 at 30 fps becomes frame 50 at 25
        /// fps, since both stand for two seconds.
        /// </summary>
        private void UpdateCurrentTime(double oldFrameRate, double newFrameRate)
        {
            this.CurrentTime = RefTime.DurationToFrameCount(RefTime.FrameCountToDuration(this.CurrentTime, oldFrameRate), newFrameRate);
        }

        private void ChapterManager_ChapterRangeChanged() => this.UpdateChapterMarkerStatus();

        /// <summary>
        /// Steps the zoom down by 1 without going below MinZoom. With MinZoom -10, a value of -9.5
        /// goes to -10, not -10.5.
        /// </summary>
        public void DecreaseZoom()
        {
            this.ZoomBarValue = this.ZoomBarValue - 1.0 > this.MinZoom ? this.ZoomBarValue - 1.0 : this.MinZoom;
        }

        /// <summary>
        /// _toolGroup is not assigned in this constructor, so it must be set before this is called.
        /// </summary>
        private void UpdateToolGroupStatus(ToolButtonValue selectedValue)
        {
            this._toolGroup.SelectedTool = selectedValue;
        }

        /// <summary>
        /// Steps the zoom up by 1, capped at 0, the top of the range. A value of -0.4 goes to 0,
        /// and -3 goes to -2.
        /// </summary>
        public void IncreaseZoom()
        {
            this.ZoomBarValue = this.ZoomBarValue + 1.0 > 0.0 ? 0.0 : this.ZoomBarValue + 1.0;
        }

        /// <summary>
        /// Maps a fraction given as text onto the zoom range. 0 gives MinZoom and 1 gives 0, so
        /// with MinZoom -20 the value "0.25" gives -15.
        /// </summary>
        private void SetZoom(object value)
        {
            double fraction;
            // Parsing uses the invariant culture, so "0.25" is read the same in every locale; text
            // that does not parse leaves the zoom unchanged.
            if (!double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out fraction))
                return;
            double maxZoom = 0.0;
            double minZoom = this.MinZoom;
            double zoom = minZoom + (maxZoom - minZoom) * fraction;
            // Fractions outside 0 to 1 are clamped. With MinZoom -20, a fraction of 1.5 computes
            // 10 and is reduced to 0.
            this.ZoomBarValue = Math.Min(maxZoom, Math.Max(minZoom, zoom));
        }
    }
}
