/*
 * Turns one timeline track into a tree view-model. It wraps a Track model and keeps one child
 * view-model per model item in Children, in model order. It also keeps a flat _viewItemsList that
 * holds those items plus their valid fade transitions for drawing. The constructor builds the
 * children. On tracks with more than 300 items, only the first 120 enter the view list at once,
 * and the rest are added in batches of 120 at context-idle priority. Later model changes arrive
 * through the collection handler, which is deferred to the dispatcher while the timeline adds
 * asynchronously or the project saves. Loaded and unloaded commands from the view attach and
 * detach the adorners, size and context-menu hooks that the drag, lock and delete-gap features
 * rely on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using SelleVan.Common;
using SelleVan.Editing;
using Track = SelleVan.Editing.Track;
using SelleVan.Editing.Interface;
using SelleVan.Assets.Interface;
using SelleVan.Movie.Interface;

using SelleVan.NVResources;
using System.Windows.Threading;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Children mirrors the model's ReadOnlyItems by index: items are inserted at NewStartingIndex
    /// and removed at OldStartingIndex. Code that touches Children directly must keep that
    /// alignment, or later removals will hit the wrong view-model.
    /// </summary>
    public class TrackViewModel : TreeViewItemViewModel
    {
        #region field

        /// <summary>
        /// Every data property reads or writes this model. Its item collection and PropertyChanged
        /// events are subscribed in the constructor and unsubscribed in Dispose.
        /// </summary>
        protected readonly Track _model;

        /// <summary>
        /// Set to VideoTrack in the constructor and not reassigned in this class. Together with
        /// Height, it selects the preset pixel height from TimeLineConstant.
        /// </summary>
        protected TrackViewModelType _vModelTrackType;
        #region visualtree helper

        /// <summary>
        /// Created in the constructor with this view-model. It supplies the track's top and bottom
        /// offsets, drag times, resize-thumb wiring and rename mode.
        /// </summary>
        protected TrackEventHelper _eventHelper;
        /// <summary>
        /// The content-area element received through ContentTrackLoaded. It stays null until the
        /// view loads, so ActualHeight falls back to the preset or user height.
        /// </summary>
        protected FrameworkElement _contentTrack;
        /// <summary>
        /// Created over the "TimelineTrackGrid" child when the content loads, then detached and set
        /// to null on unload. Callers check for null because the track may not be on screen.
        /// </summary>
        protected TrackDraggingAdroner _draggingAdorner;
        /// <summary>
        /// The overlay that marks a locked track. It exists only between content load and unload,
        /// and UpdateLockedAdornerVisibility shows it only while the track is locked and visible.
        /// </summary>
        protected TrackLockedAdroner _lockedAdorner;


        #endregion


        /// <summary>
        /// Unlike Children, this list also holds fade-in and fade-out transitions, and items are
        /// appended at the end, so its order is not model order. During progressive loading, items
        /// past the first batch are missing until FillPendingViewItems adds them.
        /// </summary>
        protected ObservableCollection<TreeViewItemViewModel> _viewItemsList = new ObservableCollection<TreeViewItemViewModel>();


        #region thumbnail
        /// <summary>
        /// Built on the first read of ThumbnailStatusList and reused after that.
        /// </summary>
        private List<ThumbnailStatusItem> _thumbnailStatusList; //thumbnail status
        #endregion

        #region mewu
        /// <summary>
        /// The timeline time under the mouse when the content context menu last opened.
        /// DeleteAndCloseGap and the delete-gap CanExecute both measure from it.
        /// </summary>
        private long _gapPosition;
        /// <summary>
        /// Enabled only when some item starts strictly after _gapPosition. The check is refreshed
        /// each time the content context menu opens.
        /// </summary>
        private DelegateCommand<object> _deleteGapCommand;
        /// <summary>
        /// Created on the first read of IContentTrackPasteCommand. Until then it is null, which is
        /// why the context-menu handler checks it before refreshing.
        /// </summary>
        protected DelegateCommand<object> _contentTrackPasteCommand;
        private List<MenuItemSource> _trackHeaderMenuItems = new List<MenuItemSource>();
        /// <summary>
        /// Progressive loading applies only when the model has more than this many items. A track
        /// with exactly 300 items loads every item into the view list at once.
        /// </summary>
        private const int ProgressiveViewItemsThreshold = 300;
        /// <summary>
        /// The batch size, both for the items loaded at once and for each idle callback. For
        /// example, 500 items give 120 at once and then batches of 120, 120, 120 and 20, in four
        /// callbacks.
        /// </summary>
        private const int ProgressiveViewItemsBatch = 120;
        /// <summary>
        /// View-models already in Children but not yet in _viewItemsList. It is null when nothing
        /// is pending; Dispose also sets it to null, and a queued FillPendingViewItems then returns
        /// at once.
        /// </summary>
        private List<VisualItemViewModel> _pendingViewItems;
        /// <summary>
        /// Kept so HeaderTrackContextMenu_Opened can switch its header between the hide and show
        /// texts.
        /// </summary>
        protected MenuItemSource _hideTrackMenu;
        /// <summary>
        /// Kept so HeaderTrackContextMenu_Opened can switch its header between the lock and unlock
        /// texts.
        /// </summary>
        protected MenuItemSource _lockTrackMenu;

        /// <summary>
        /// Read-only access for subclasses to the gap time last recorded by
        /// element_ContextMenuOpening.
        /// </summary>
        protected long GapPosition
        {
            get { return _gapPosition; }
        }

        #endregion

        #endregion

        #region contruct

        /// <summary>
        /// Builds the view state in a fixed order: it subscribes to the model's items, creates a
        /// child per item, schedules any deferred batches, sets the initial FinalTrackHeight,
        /// subscribes to model properties, and fills the header menu. Null entries in
        /// TrackHeaderMenuItems are skipped by HeaderTrackContextMenu_Opened.
        /// </summary>
        public TrackViewModel(Track track, TreeViewItemViewModel vieeModel)
            : base(vieeModel)
        {
            _model = track;

            //visualtree helper
            _eventHelper = new TrackEventHelper(this);


            //init member
            _vModelTrackType = TrackViewModelType.VideoTrack;

            // CanExecute looks only at VisualItemViewModel children that start strictly after the
            // gap. With the gap at 500 and items starting at 0 and 800, the command is enabled; an
            // item starting exactly at 500 does not count.
            _deleteGapCommand = new DelegateCommand<object>(param => DeleteAndCloseGap(), param => {
                if (Children.Select(item => new { item, vItem = item as VisualItemViewModel }).Where(a => a.vItem != null && a.vItem.StartTime > _gapPosition).Select(a => a.vItem.StartTime).Count() > 0)
                    return true;
                return false;
            });

            // From here on, every model insert, remove or reset reaches
            // TrackViewModel_CollectionChanged.
            track.ReadOnlyItems.CollectionChanged += new NotifyCollectionChangedEventHandler(TrackViewModel_CollectionChanged);

            //VisualItems
            VisualItemViewModel vObj;
            // Decided once, from the item count at construction time.
            bool useProgressiveLoad = track.ReadOnlyItems.Count > TrackViewModel.ProgressiveViewItemsThreshold;
            int loadedImmediately = 0;
            foreach (VisualItem item in track.ReadOnlyItems)
            {
                vObj = ViewModelCreater.CreateVisualItemViewModel(item, this);
                Children.Add(vObj);
                // Once 120 items have been handled, each further item goes to the pending list
                // instead of the view list. Every item is still added to Children at once; only
                // its entry in the view list and its transitions are deferred.
                if (useProgressiveLoad && loadedImmediately >= TrackViewModel.ProgressiveViewItemsBatch)
                {
                    if (_pendingViewItems == null)
                    {
                        _pendingViewItems = new List<VisualItemViewModel>();
                    }
                    _pendingViewItems.Add(vObj);
                }
                else
                {
                    _viewItemsList.Add(vObj);
                    if (vObj is SourceItemViewModel)
                    {
                        // An item that goes straight into the view list brings its fade
                        // transitions with it. For pending items, FillPendingViewItems adds the
                        // transitions later.
                        AddTransitionItem((vObj as SourceItemViewModel).FadeInTransition);
                        AddTransitionItem((vObj as SourceItemViewModel).FadeOutTransition);
                    }
                }
                loadedImmediately++;
                // New children take over the track's current lock state. Later lock changes reach
                // them through SyncLocked2Items.
                vObj.IsLocked = IsLocked;
                // A source item whose model has a LinkedItem is registered with the timeline so
                // the linked pair can be found together.
                if (vObj is SourceItemViewModel && ((vObj as SourceItemViewModel).DataModel as SourceItem).LinkedItem != null)
                {
                    Timeline.AddLinkedItem(vObj as SourceItemViewModel);
                }
                // Called only after the child is in Children and its lock state is set.
                vObj.OnAddedToTrack();
            }
            if (_pendingViewItems != null)
            {
                // ContextIdle makes the first deferred batch run after input and rendering work.
                // Each batch schedules the next one.
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(FillPendingViewItems));
            }
            // Seeds FinalTrackHeight from the preset height for this type before any view exists.
            // OnContentTrackloaded and element_SizeChanged overwrite it later.
            FinalTrackHeight = TimeLineConstant.GetTrackHeightByType(Height, TrackViewModelType);

            // Model property names are forwarded, partly renamed, by Track_PropertyChanged.
            track.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Track_PropertyChanged);

            MenuItemSource trackMenuAdd = new MenuItemSource(Strings.EditingUITrackMenuAdd);
            trackMenuAdd.Items.Add(new MenuItemSource(Strings.EditingUITrackMenuAddVideoAudio, TimelineCommands.AddTrackCommand, AddTrackType.VideoAudio));
            trackMenuAdd.Items.Add(new MenuItemSource(Strings.EditingUITrackMenuAddVideo, TimelineCommands.AddTrackCommand, AddTrackType.Video));
            trackMenuAdd.Items.Add(new MenuItemSource(Strings.EditingUITrackMenuAddAudio, TimelineCommands.AddTrackCommand, AddTrackType.Audio));
            TrackHeaderMenuItems.Add(trackMenuAdd);
            TrackHeaderMenuItems.Add(new MenuItemSource(Strings.EditingUITrackMenuRemoveEmptyTrack, TimelineCommands.RemoveEmptyTrackCommand));
            TrackHeaderMenuItems.Add(null);

            _hideTrackMenu = new MenuItemSource(Strings.EditingUITrackMenuHideTrack, IHideTrackCommand);
            _lockTrackMenu = new MenuItemSource(Strings.EditingUITrackMenuLockTrack, ILockTrackCommand);
            TrackHeaderMenuItems.Add(_hideTrackMenu);
            TrackHeaderMenuItems.Add(_lockTrackMenu);
            TrackHeaderMenuItems.Add(null);

            MenuItemSource trackHeight = new MenuItemSource(Strings.EditingUITrackMenuTrackSize);
            trackHeight.Items.Add(new MenuItemSource(Strings.EditingUITrackMenuTrackSizeMinimal, TimelineCommands.ChangeTrackHeightCommand, TrackHeight.Minimum));
            trackHeight.Items.Add(new MenuItemSource(Strings.EditingUITrackMenuTrackSizeMixed, TimelineCommands.ChangeTrackHeightCommand, TrackHeight.Mixed));
            trackHeight.Items.Add(new MenuItemSource(Strings.EditingUITrackMenuTrackSizeExtended, TimelineCommands.ChangeTrackHeightCommand, TrackHeight.Extended));
            TrackHeaderMenuItems.Add(trackHeight);
        }
        #endregion

        #region property
        /// <summary>
        /// Bound by the view to draw the track's items and transitions. Dispose replaces this
        /// collection with a new empty instance rather than clearing it.
        /// </summary>
        public ObservableCollection<TreeViewItemViewModel> ViewItemsList { get { return _viewItemsList; } }




        /// <summary>
        /// Raises OnIsExpandedChanged only on a real change, passing the old value (!value) first
        /// and the new value second.
        /// </summary>
        public override bool IsExpanded
        {
            get { return base.IsExpanded; }
            set
            {
                if (base.IsExpanded != value)
                {
                    base.IsExpanded = value;
                    this.OnIsExpandedChanged(!value, value);
                }
            }
        }

        /// <summary>
        /// The view-model type used for height lookups. In this class it is always VideoTrack.
        /// </summary>
        public TrackViewModelType TrackViewModelType { get { return _vModelTrackType; } }


        /// <summary>
        /// The model's undo history. IsLocked, IsItemsVisible and DeleteAndCloseGap open units on
        /// it, and MoveIemsToTrack hands it to the tracks it creates.
        /// </summary>
        public SelleVan.Utilities.UndoRedo.History History
        {
            get { return _model.UndoHistory; }
        }

        /// <summary>
        /// Reads the model's IsItemsLocked. The setter does nothing if the value is unchanged or
        /// the MaxVideoTracks license limitation value is zero or less; otherwise it records the
        /// change as one undo unit.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return _model.IsItemsLocked;
            }
            set
            {
                if (_model.IsItemsLocked != value)
                {
                    if(LicenseHelper.GetLimitationValue( Ellemex.License.LicenseLimitationId.MaxVideoTracks ) <= 0)
                    {
                        return;
                    }
                    // The Start/Commit pair groups the lock change into a single undo step named
                    // by this key. When the model reports IsItemsLocked, Track_PropertyChanged
                    // republishes it as IsLocked and pushes it to the children.
                    History.Start("UndoUnit_IsItemsLocked");

                    _model.IsItemsLocked = value;

                    History.Commit();
                }
            }
        }


        /// <summary>
        /// Item visibility, kept apart from the track's IsVisible. It has the same unchanged-value
        /// and license guards as IsLocked.
        /// </summary>
        public bool IsItemsVisible
        {
            get
            {
                return _model.IsItemsVisible;
            }
            set
            {
                if (_model.IsItemsVisible != value)
                {
                    if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.MaxVideoTracks) <= 0)
                    {
                        return;
                    }
                    // The undo unit is opened with EditingViewSolution.OnTrackVisibleChanged as
                    // its second argument, unlike the lock unit, which passes only a name.
                    History.Start("UndoUnit_IsItemsVisible", EditingViewSolution.OnTrackVisibleChanged);

                    _model.IsItemsVisible = value;

                    History.Commit();
                }
            }
        }

        //for ui
        public double ActualHeight
        {
            // The base height is the preset height for Height, or UserDefinedHeight when Height is
            // UserDefined. While the track is expanded and its content is loaded, the content's
            // rendered height wins if it is larger. For example, a preset of 60 with expanded
            // content 140 high gives 140.
            get
            {
                double actualHeight = 0;
                if (Height != TrackHeight.UserDefined)
                {
                    actualHeight = TimeLineConstant.GetTrackHeightByType(Height, TrackViewModelType);
                }
                else
                {
                    actualHeight = UserDefinedHeight;
                }
                if (IsExpanded)
                {
                    if (_contentTrack != null)
                        actualHeight = Math.Max(actualHeight, _contentTrack.ActualHeight);
                }
                return actualHeight;

            }
        }


        /// <summary>
        /// When collapsed this is just MIN_TRACK_HEIGHT. When expanded, it adds the room taken by
        /// the expanded content above the base height. For example, with a base of 60 and
        /// ActualHeight 140, the result is 80 + MIN_TRACK_HEIGHT.
        /// </summary>
        public double MinHeight
        {
            get
            {

                if (IsExpanded)
                {
                    double actualHeight = 0;
                    if (Height != TrackHeight.UserDefined)
                    {
                        actualHeight = TimeLineConstant.GetTrackHeightByType(Height, TrackViewModelType);
                    }
                    else
                    {
                        actualHeight = UserDefinedHeight;
                    }

                    // ActualHeight minus the base height is the extra height of the expanded
                    // content, which is kept on top of the minimum.
                    return ActualHeight - actualHeight + TimeLineConstant.MIN_TRACK_HEIGHT;
                }
                else
                    return TimeLineConstant.MIN_TRACK_HEIGHT;
            }
        }

        /// <summary>
        /// Found by walking the parents with FindParent on every access; it is not cached.
        /// </summary>
        public TimelineViewModel Timeline
        {
            get
            {
                return FindParent<TimelineViewModel>();
            }
        }
        /// <summary>
        /// Mirrors MinHeight with MAX_TRACK_HEIGHT: expanded tracks add the extra content height to
        /// the maximum, collapsed tracks use the constant as it is.
        /// </summary>
        public double MaxHeight
        {
            get
            {
                if (IsExpanded)
                {
                    double actualHeight = 0;
                    if (Height != TrackHeight.UserDefined)
                    {
                        actualHeight = TimeLineConstant.GetTrackHeightByType(Height, TrackViewModelType);
                    }
                    else
                    {
                        actualHeight = UserDefinedHeight;
                    }

                    return ActualHeight - actualHeight + TimeLineConstant.MAX_TRACK_HEIGHT;
                }

                else
                    return TimeLineConstant.MAX_TRACK_HEIGHT;
            }
        }

        public long Duration { get { return _model.Duration; } }

        /// <summary>
        /// The track's own visibility, which is separate from IsItemsVisible. Drag targeting,
        /// adorners and AllowAction all check it.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _model.IsVisible;
            }
            set
            {
                _model.IsVisible = value;
            }
        }


        /// <summary>
        /// The base track resizes itself. Subclasses can override this to redirect a resize to
        /// another track.
        /// </summary>
        public virtual TrackViewModel ResizeAffectedTrack
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// The base track has no related track; subclasses can override this.
        /// </summary>
        public virtual TrackViewModel RelativeTrack
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The base track always shows its resize thumb.
        /// </summary>
        public virtual bool IsResizeThumbVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True only for an unlocked, visible track. InsertItems with a pixel offset does nothing
        /// when this is false.
        /// </summary>
        internal bool AllowAction
        {
            get
            {
                return ((!IsLocked) && IsVisible);
            }
        }

        /// <summary>
        /// Picking any preset other than UserDefined first resets UserDefinedHeight to 0. That
        /// assignment itself raises UserDefinedHeight and ActualHeight, before the model is updated
        /// and Height is raised.
        /// </summary>
        public virtual TrackHeight Height
        {
            get
            {
                return _model.Height;
            }
            set
            {
                if (_model.Height != value)
                {
                    if (value != TrackHeight.UserDefined)
                    {
                        UserDefinedHeight = 0;
                    }
                    _model.Height = value;
                    this.OnPropertyChanged("Height");
                    // The rows are bound to ActualHeight, which follows the height.
                    this.OnPropertyChanged("ActualHeight");
                }
            }
        }


        /// <summary>
        /// Raises UserDefinedHeight and ActualHeight even when the value is unchanged, because the
        /// setter has no equality check.
        /// </summary>
        public double UserDefinedHeight
        {
            get
            {
                return _model.UserDefinedHeight;
            }
            set
            {
                _model.UserDefinedHeight = value;
                this.OnPropertyChanged("UserDefinedHeight");
                this.OnPropertyChanged("ActualHeight");
            }
        }


        /// <summary>
        /// The model's track type. ThumbnailStatusList and ViewMode choose their branches from it.
        /// </summary>
        public TrackType Type { get { return _model.Type; } }
        public string Name
        {
            get
            {
                return _model.Name;
            }
            set
            {
                _model.Name = value;
            }
        }

        /// <summary>
        /// The setter switches the adorner between Visible and Hidden only when an adorner exists.
        /// Hidden keeps its layout space, unlike Collapsed.
        /// </summary>
        internal bool IsDraggingAdornerVisiable
        {
            get
            {
                return _draggingAdorner.IsVisible;
            }
            set
            {
                if (_draggingAdorner != null)
                {
                    if (value)
                    {
                        _draggingAdorner.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _draggingAdorner.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        internal TrackDraggingAdroner TrackDraggingAdroner
        {
            get { return _draggingAdorner; }
        }

        internal TrackLockedAdroner TrackLockedAdroner
        {
            get { return _lockedAdorner; }
        }

        internal Track DataModel
        {
            get { return _model; }
        }

        public AssetType SupportedItemAssetTypes
        {
            get
            {
                return _model.SupportedItemAssetTypes;
            }
        }

        /// <summary>
        /// Built on the first read from the track type: four video choices, two audio choices, or
        /// an empty list for any other type. The display strings are fixed literals, and each entry
        /// points back to this track.
        /// </summary>
        public List<ThumbnailStatusItem> ThumbnailStatusList
        {
            get
            {
                if (_thumbnailStatusList == null)
                {
                    _thumbnailStatusList = new List<ThumbnailStatusItem>();

                    if (Type == TrackType.VideoTrack)
                    {
                        _thumbnailStatusList.Add(new ThumbnailStatusItem(this) { Title = ThumbNailStatus.None, DisplayString = "No thumbnail" });
                        _thumbnailStatusList.Add(new ThumbnailStatusItem(this) { Title = ThumbNailStatus.Beginning, DisplayString = "Thumbnail at the beginning" });
                        _thumbnailStatusList.Add(new ThumbnailStatusItem(this) { Title = ThumbNailStatus.BeginningEnd, DisplayString = "Thumbnail at the beginning and at the end" });
                        _thumbnailStatusList.Add(new ThumbnailStatusItem(this) { Title = ThumbNailStatus.FilmStrip, DisplayString = "Show filmstrip" });
                    }
                    else if (Type == TrackType.AudioTrack)
                    {
                        _thumbnailStatusList.Add(new ThumbnailStatusItem(this) { Title = ThumbNailStatus.AudioNothing, DisplayString = "Nothing" });
                        _thumbnailStatusList.Add(new ThumbnailStatusItem(this) { Title = ThumbNailStatus.AudioWaveform, DisplayString = "Waveform" });
                    }
                }
                return _thumbnailStatusList;
            }
        }

        public List<MenuItemSource> TrackHeaderMenuItems
        {
            get { return _trackHeaderMenuItems; }
        }

        internal FrameworkElement View
        {
            get { return _contentTrack; }
        }


        /// <summary>
        /// Maps the model's type-specific view mode to ThumbNailStatus. Tracks that are neither
        /// video nor audio read as None, and writing to them changes nothing but still raises
        /// ViewMode.
        /// </summary>
        public ThumbNailStatus ViewMode
        {
            get
            {
                switch (_model.Type)
                {
                    case TrackType.VideoTrack:
                        return ConvertToThumbNailStatus((_model as VideoTrack).ViewMode);
                    case TrackType.AudioTrack:
                        return ConvertToThumbNailStatus((_model as AudioTrack).ViewMode);
                    default:
                        return ThumbNailStatus.None;
                }
            }
            set
            {
                switch (_model.Type)
                {
                    // The cast matches the type case, so a video status goes through the video
                    // converter; a status the converter does not know becomes Nothing.
                    case TrackType.VideoTrack:
                        (_model as VideoTrack).ViewMode = VConvertFromThumbNailStatus(value);
                        break;
                    case TrackType.AudioTrack:
                        (_model as AudioTrack).ViewMode = AConvertFromThumbNailStatus(value);
                        break;
                }
                OnPropertyChanged("ViewMode");
            }
        }

        #region DependencyProperty

        /// <summary>
        /// A dependency property with default 0.0. Any change calls
        /// OnFinalTrackHeightPropertyChanged, which refreshes the lock overlay to the new height.
        /// </summary>
        public static readonly DependencyProperty FinalTrackHeightProperty = DependencyProperty.Register("FinalTrackHeight", typeof(double), typeof(TrackViewModel), new UIPropertyMetadata(0.0, OnFinalTrackHeightPropertyChanged));
        public double FinalTrackHeight
        {
            get { return (double)GetValue(FinalTrackHeightProperty); }
            set { SetValue(FinalTrackHeightProperty, value); }
        }

        /// <summary>
        /// Runs after every FinalTrackHeight change. UpdateLockedAdorner does nothing unless the
        /// track is locked and its overlay exists.
        /// </summary>
        private static void OnFinalTrackHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TrackViewModel)d).UpdateLockedAdorner();
        }

        #endregion 
        #endregion

        #region commands
        /// <summary>
        /// Each read returns a new command. The view passes the loaded content element as the
        /// parameter, and that element becomes _contentTrack.
        /// </summary>
        public ICommand ContentTrackLoaded
        {
            get
            {
                return new DelegateCommand<object>((sender) => OnContentTrackloaded(sender));
            }
        }

        /// <summary>
        /// Each read returns a new command. It undoes what ContentTrackLoaded set up for the
        /// element passed in.
        /// </summary>
        public ICommand ContentTrackUnLoaded
        {
            get
            {
                return new DelegateCommand<object>((sender) => OnContentTrackUnloaded(sender));
            }
        }

        /// <summary>
        /// Each read returns a new command that hooks the header's context menu Opened event.
        /// </summary>
        public ICommand HeaderTrackLoaded
        {
            get
            {
                return new DelegateCommand<object>((sender) => OnHeaderTrackloaded(sender));
            }
        }

        /// <summary>
        /// Each read returns a new command that unhooks the header's context menu Opened event.
        /// </summary>
        public ICommand HeaderTrackUnLoaded
        {
            get
            {
                return new DelegateCommand<object>((sender) => OnHeaderTrackUnloaded(sender));
            }
        }

        /// <summary>
        /// Each read returns a new UpdateThumbNailCommand bound to this track.
        /// </summary>
        public ICommand IUpdateThumbNailCommand { get { return new UpdateThumbNailCommand(this); } }
        /// <summary>
        /// Returns the single delete-gap command, so its CanExecute state survives between reads.
        /// </summary>
        public ICommand IDeleteAndCloseGapCommand { get { return _deleteGapCommand; } }

        /// <summary>
        /// Each read returns a new toggle command. The hide menu item keeps the instance it
        /// received in the constructor.
        /// </summary>
        public ICommand IHideTrackCommand
        {
            get
            {
                return new DelegateCommand<object>(HideTrack);
            }
        }


        /// <summary>
        /// Each read returns a new toggle command. The lock menu item keeps the instance it
        /// received in the constructor.
        /// </summary>
        public ICommand ILockTrackCommand
        {
            get
            {
                return new DelegateCommand<object>(LockTrack);
            }
        }

        /// <summary>
        /// Created on first read and reused, so RaiseCanExecuteChanged in
        /// element_ContextMenuOpening reaches the instance the view is bound to.
        /// </summary>
        public ICommand IContentTrackPasteCommand
        {
            get
            {
                if (_contentTrackPasteCommand == null)
                {
                    _contentTrackPasteCommand = new DelegateCommand<object>(
                        param => PasteCommandExecute(),
                        param => CanPasteCommandExecute()
                        );
                }

                return _contentTrackPasteCommand;
            }
        }
        #endregion

        #region dispose
        /// <summary>
        /// Drops pending batches, swaps in an empty view list, then disposes and removes every
        /// child before detaching from the model. base.Dispose runs whether or not disposing is
        /// true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(_pendingViewItems != null)
                {
                    _pendingViewItems = null;
                }
                _viewItemsList = new ObservableCollection<TreeViewItemViewModel>();

                // Walking from the end means each RemoveAt leaves the indices still to be visited
                // unchanged.
                for (int i = Children.Count - 1; i >= 0; i--)
                {
                    Children[i].Dispose();
                    Children.RemoveAt(i);
                }

                // Unsubscribing with a new delegate instance works because delegates compare equal
                // by target and method.
                _model.ReadOnlyItems.CollectionChanged -= new NotifyCollectionChangedEventHandler(TrackViewModel_CollectionChanged);

                _model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Track_PropertyChanged);
            }

            base.Dispose(disposing);
        }
        #endregion

        #region private methods
        /// <summary>
        /// While the timeline is adding asynchronously or the editing manager is saving, the change
        /// is queued at Input priority instead of being applied at once. Otherwise it is applied
        /// synchronously. A parent TimelineViewModel is expected to exist here.
        /// </summary>
        private void TrackViewModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (FindParent<TimelineViewModel>().IsAddingAsyn || SelleVan.Editing.EditingSolution.Manager.EditingStatus == EditingStatus.Saving)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    HandleChildrenCollectionChanged(sender, e);
                }));
            }
            else
            {
                HandleChildrenCollectionChanged(sender, e);
            }


        }

        /// <summary>
        /// Applies one model collection change to Children and the view list, using the event's
        /// indices so the two stay aligned.
        /// </summary>
        private void HandleChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Runs the timeline-setting checks for all new VisualItems, with the third
                    // argument set from IsProject. It then creates one view-model, for
                    // NewItems[0], and inserts it at NewStartingIndex.
                    if (e.NewItems.Count > 0)
                    {
                        List<VisualItem> vItems = new List<VisualItem>();
                        foreach (var eItem in e.NewItems)
                        {
                            var vItem = eItem as VisualItem;
                            if (vItem != null)
                            {
                                vItems.Add(vItem);
                            }
                        }

                        if (TimelineSetting.IsProject)
                        {
                            TimelineSettingHelper.CheckTimelineSettingFirstTime(vItems, false, true);
                            TimelineSettingHelper.CheckLimitedTLSettingFirstTime(vItems, false, true);
                        }
                        else
                        {
                            TimelineSettingHelper.CheckTimelineSettingFirstTime(vItems, false, false);
                            TimelineSettingHelper.CheckLimitedTLSettingFirstTime(vItems, false, false);
                        }

                        var vObj = ViewModelCreater.CreateVisualItemViewModel(e.NewItems[0] as VisualItem, this);
                        Children.Insert(e.NewStartingIndex, vObj);

                        // Added at the end of the view list whatever its model index, because the
                        // view list does not follow model order.
                        _viewItemsList.Add(vObj);
                        if (vObj is SourceItemViewModel)
                        {
                            AddTransitionItem((vObj as SourceItemViewModel).FadeInTransition);
                            AddTransitionItem((vObj as SourceItemViewModel).FadeOutTransition);
                        }
                        // Linked source items are registered with the timeline here, as in the
                        // constructor.
                        if (vObj is SourceItemViewModel && ((vObj as SourceItemViewModel).DataModel as SourceItem).LinkedItem != null)
                        {
                            Timeline.AddLinkedItem(vObj as SourceItemViewModel);
                        }
                        // Called after the new child is in Children and the view list, just as in
                        // the constructor.
                        vObj.OnAddedToTrack();
                    }
                    break;
                // The view-model is found at OldStartingIndex. If that index is at or beyond
                // Children.Count, the change is ignored and nothing is removed.
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldStartingIndex < Children.Count)
                    {
                        var viewModel = Children[e.OldStartingIndex];
                        // The item's fade transitions are taken out of the view list, and reported
                        // to SetTransDurationViewModel, before the item itself is disposed.
                        if (viewModel is SourceItemViewModel)
                        {
                            RemoveTransitionItem((viewModel as SourceItemViewModel).FadeInTransition);
                            RemoveTransitionItem((viewModel as SourceItemViewModel).FadeOutTransition);
                        }
                        _viewItemsList.Remove(Children[e.OldStartingIndex]);
                        Children[e.OldStartingIndex].Dispose();
                        Children.RemoveAt(e.OldStartingIndex);

                    }
                    break;
                // Tears down every child from the end, taking each one's transitions and view list
                // entry with it, so that Children ends empty.
                case NotifyCollectionChangedAction.Reset:
                    for (int i = Children.Count - 1; i >= 0; i--)
                    {
                        var viewModel = Children[i];
                        if (viewModel is SourceItemViewModel)
                        {
                            RemoveTransitionItem((viewModel as SourceItemViewModel).FadeInTransition);
                            RemoveTransitionItem((viewModel as SourceItemViewModel).FadeOutTransition);
                        }
                        _viewItemsList.Remove(Children[i]);
                        Children[i].Dispose();
                        Children.RemoveAt(i);
                    }
                    break;
                // Replace and Move are only traced as errors. Children and the view list are not
                // changed for them.
                case NotifyCollectionChangedAction.Replace:
                    NVTrace.ErrorOutput("[TrackViewModel] TimelineTracks NotifyCollectionChangedAction.Replace");
                    break;
                case NotifyCollectionChangedAction.Move:
                    NVTrace.ErrorOutput("[TrackViewModel] TimelineTracks NotifyCollectionChangedAction.Replace");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Refreshes the lock overlay only while the track is locked and the overlay exists. Both
        /// FinalTrackHeight changes and outside callers use it.
        /// </summary>
        public void UpdateLockedAdorner()
        {
            if (this.IsLocked && _lockedAdorner != null)
                _lockedAdorner.Update();
        }

        /// <summary>
        /// Re-raises each model property name under the view-model's name: IsItemsLocked becomes
        /// IsLocked and IsItemsLockEnabled becomes IsLockEnabled, so bindings to this class update.
        /// After that, lock changes reach the children and the overlay, and visibility changes
        /// reach the overlay.
        /// </summary>
        protected virtual void Track_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string pName = e.PropertyName;
            if (string.Equals(e.PropertyName, "IsItemsLocked"))
                pName = "IsLocked";
            else if (string.Equals(e.PropertyName, "IsItemsLockEnabled"))
                pName = "IsLockEnabled";

            this.OnPropertyChanged(pName);

            if (string.Equals(pName, "IsLocked"))
            {
                this.SyncLocked2Items();
                this.UpdateLockedAdornerVisibility();

            }
            if (string.Equals(pName, "IsVisible"))
            {
                this.UpdateLockedAdornerVisibility();

            }
        }

        /// <summary>
        /// On collapse, each source child drops its EffectsViewList. A selected child whose content
        /// is not selected is made its own selected content. On expand, each source child is asked
        /// to show its effect panel.
        /// </summary>
        protected virtual void OnIsExpandedChanged(bool oldValue, bool newValue)
        {
            if (oldValue && !newValue)
            {
                foreach (TreeViewItemViewModel item in this.Children)
                {
                    SourceItemViewModel sItem = item as SourceItemViewModel;
                    if (sItem != null)
                    {
                        sItem.EffectsViewList = null;
                        if (sItem.IsSelected && !sItem.IsSelectedContent)
                        {
                            sItem.SetSelectedContent(sItem);
                        }
                    }
                }
            }
            if (!oldValue && newValue)
            {
                foreach (TreeViewItemViewModel item in Children)
                {
                    SourceItemViewModel sItem = item as SourceItemViewModel;
                    if (sItem != null)
                    {
                        sItem.NotifyShowEffectPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Ignores senders that are not a Thumb; a Thumb is handed to the event helper for resize
        /// handling.
        /// </summary>
        protected virtual void OnResizeThumbLoaded(object sender)
        {
            Thumb _thumb = sender as Thumb;
            if (_thumb != null)
            {
                _eventHelper.InitResizeThumb(_thumb);
            }
        }

        /// <summary>
        /// The counterpart of OnResizeThumbLoaded; it unhooks a Thumb from the event helper.
        /// </summary>
        protected virtual void OnResizeThumbUnLoaded(object sender)
        {
            Thumb _thumb = sender as Thumb;
            if (_thumb != null)
            {
                _eventHelper.UnInitResizeThumb(_thumb);
            }
        }

        /// <summary>
        /// FinalTrackHeight is set before _contentTrack is assigned, so on a fresh load it takes
        /// the preset or user height and not the content height. Adorners, lock overlay state,
        /// helper events and the size and context-menu handlers are then set up in that order.
        /// </summary>
        protected virtual void OnContentTrackloaded(object sender)
        {
            FrameworkElement e = sender as FrameworkElement;

            FinalTrackHeight = this.ActualHeight;

            if (e != null)
            {

                this._contentTrack = e;

                // Both adorners are laid over this named grid inside the content element.
                FrameworkElement panel = (e as FrameworkElement).FindChildByName("TimelineTrackGrid");


                _draggingAdorner = new TrackDraggingAdroner(panel);
                _lockedAdorner = new TrackLockedAdroner(panel, this);

                // Needs _contentTrack and _lockedAdorner set first, because it changes the
                // content's ContextMenu visibility.
                UpdateLockedAdornerVisibility();

                _eventHelper.AttachUIEvent(e);

                e.SizeChanged += new SizeChangedEventHandler(element_SizeChanged);
                e.ContextMenuOpening += new ContextMenuEventHandler(element_ContextMenuOpening);
            }
        }

        /// <summary>
        /// Converts the mouse X position inside the content to a time at the current zoom and
        /// stores it as the gap position. It then refreshes every command the menu might show, so
        /// their enabled state matches that position.
        /// </summary>
        private void element_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

            Point p = Mouse.GetPosition(this._contentTrack);
            _gapPosition = TimeLineConstant.ConvertUIWidthToTime(this.FindParent<TimelineViewModel>().Zoom, p.X);
            _deleteGapCommand.RaiseCanExecuteChanged();
            if (_contentTrackPasteCommand != null)
            {
                _contentTrackPasteCommand.RaiseCanExecuteChanged();
            }
            TimelineCommands.FitSlideshowToMusicCommand.RaiseCanExecuteChanged();
            TimelineCommands.FitMusicToSlideshowCommand.RaiseCanExecuteChanged();

        }

        /// <summary>
        /// Detaches and clears both adorners, then removes the handlers that OnContentTrackloaded
        /// added to the same element.
        /// </summary>
        protected virtual void OnContentTrackUnloaded(object sender)
        {
            FrameworkElement e = sender as FrameworkElement;

            if (_draggingAdorner != null)
            {
                this._draggingAdorner.Detach();
                this._draggingAdorner = null;
            }
            if (this._lockedAdorner != null)
            {
                this._lockedAdorner.Detach();
                this._lockedAdorner = null;
            }
            if (e != null)
            {
                _eventHelper.DetachUIEvent(e);
                e.SizeChanged -= element_SizeChanged;
                e.ContextMenuOpening -= element_ContextMenuOpening;
            }
        }

        /// <summary>
        /// The header element is expected to carry a ContextMenu. Its Opened event refreshes the
        /// menu state each time the menu appears.
        /// </summary>
        protected virtual void OnHeaderTrackloaded(object sender)
        {
            FrameworkElement e = sender as FrameworkElement;
            if (e != null)
            {
                e.ContextMenu.Opened += HeaderTrackContextMenu_Opened;
            }
        }

        /// <summary>
        /// Removes the Opened handler added by OnHeaderTrackloaded.
        /// </summary>
        protected virtual void OnHeaderTrackUnloaded(object sender)
        {
            FrameworkElement e = sender as FrameworkElement;
            if (e != null)
            {
                e.ContextMenu.Opened -= HeaderTrackContextMenu_Opened;
            }
        }

        /// <summary>
        /// The lock overlay shows, and the content's context menu is hidden, only when the track is
        /// both locked and visible. In every other case the menu is visible and the overlay is
        /// collapsed. This only runs once the overlay exists, which means _contentTrack has been
        /// set.
        /// </summary>
        protected void UpdateLockedAdornerVisibility()
        {
            if (_lockedAdorner != null)
            {
                if (!IsLocked || !IsVisible)
                {
                    _contentTrack.ContextMenu.Visibility = Visibility.Visible;
                    _lockedAdorner.Visibility = Visibility.Collapsed;
                }
                else
                {//lock=true and visible=true;
                    _contentTrack.ContextMenu.Visibility = Visibility.Hidden;
                    _lockedAdorner.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion

        #region event handler
        /// <summary>
        /// Keeps FinalTrackHeight equal to the content's rendered height. Through the property
        /// callback, this also resizes the lock overlay.
        /// </summary>
        private void element_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FinalTrackHeight = (sender as FrameworkElement).ActualHeight;
        }

        /// <summary>
        /// Skips null entries. Composite commands are told to re-evaluate; any other command is
        /// asked CanExecute(null), and the result goes straight onto its MenuItem container. The
        /// hide and lock headers are then set to the action the next click would take.
        /// </summary>
        private void HeaderTrackContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;

            foreach (MenuItemSource item in contextMenu.Items)
            {
                if (item != null)
                {
                    var command = item.Command as CompositeCommand;
                    if (command != null)
                    {
                        command.RaiseCanExecuteChanged();
                    }
                    else if (item.Command != null)
                    {
                        (contextMenu.ItemContainerGenerator.ContainerFromItem(item) as MenuItem).IsEnabled = item.Command.CanExecute(null);
                    }
                }
            }

            if (_hideTrackMenu != null)
            {
                // A visible track offers Hide, a hidden one offers Show.
                _hideTrackMenu.Header = IsItemsVisible ? Strings.EditingUITrackMenuHideTrack : Strings.EditingUITrackMenuShowTrack;
            }
            if (_lockTrackMenu != null)
            {
                // A locked track offers Unlock, an unlocked one offers Lock.
                _lockTrackMenu.Header = IsLocked ? Strings.EditingUITrackMenuUnlockTrack : Strings.EditingUITrackMenuLockTrack;
            }
        }

        /// <summary>
        /// Casts every child directly to VisualItemViewModel and copies the track's lock state onto
        /// it.
        /// </summary>
        private void SyncLocked2Items()
        {
            foreach (TreeViewItemViewModel item in Children)
            {
                VisualItemViewModel visualItem = (VisualItemViewModel)item;
                visualItem.IsLocked = IsLocked;
            }
        }

        #endregion

        #region public method
        #region Track method
        /// <summary>
        /// Returns this track only when it is visible, unlocked and the offset lies within
        /// TopOffset to BottomOffset, both ends included; otherwise it returns null.
        /// </summary>
        public virtual TrackViewModel GetMouseOverTrack(double verticalOffset)
        {
            TrackViewModel mouseOverTrack = null;
            if (IsVisible && !IsLocked && verticalOffset >= TopOffset && verticalOffset <= BottomOffset)
            {
                mouseOverTrack = this;
            }
            return mouseOverTrack;
        }

        public double TopOffset { get { return _eventHelper.TopOffset; } }
        public double BottomOffset { get { return _eventHelper.BottomOffset; } }

        /// <summary>
        /// Only valid transitions go into the view list. No duplicate check is made here, so
        /// FillPendingViewItems checks Contains before calling.
        /// </summary>
        public void AddTransitionItem(TransitionItemViewModel item)
        {
            if (item.IsValid)
            {
                _viewItemsList.Add(item);
            }
        }

        /// <summary>
        /// Processes up to one batch from the front of the pending list. An item is skipped if it
        /// has left Children in the meantime or is already shown. Fade transitions are added only
        /// if not already present. For example, with 380 pending, 120 are processed, 260 remain,
        /// and another idle callback is queued.
        /// </summary>
        private void FillPendingViewItems()
        {
            if (_pendingViewItems == null)
            {
                return;
            }

            int loadCount = Math.Min(TrackViewModel.ProgressiveViewItemsBatch, _pendingViewItems.Count);
            for (int index = 0; index < loadCount; index++)
            {
                var vObj = _pendingViewItems[index];
                if (Children.Contains(vObj) && !_viewItemsList.Contains(vObj))
                {
                    _viewItemsList.Add(vObj);
                    SourceItemViewModel sItem = vObj as SourceItemViewModel;
                    if (sItem != null)
                    {
                        if (sItem.FadeInTransition != null && !_viewItemsList.Contains(sItem.FadeInTransition))
                        {
                            AddTransitionItem(sItem.FadeInTransition);
                        }
                        if (sItem.FadeOutTransition != null && !_viewItemsList.Contains(sItem.FadeOutTransition))
                        {
                            AddTransitionItem(sItem.FadeOutTransition);
                        }
                    }
                }
            }

            // The processed items are removed whether or not they were added, so skipped items are
            // not retried.
            _pendingViewItems.RemoveRange(0, loadCount);
            if (_pendingViewItems.Count > 0)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(FillPendingViewItems));
            }
            else
            {
                // Setting the list to null marks progressive loading as finished.
                _pendingViewItems = null;
            }
        }

        /// <summary>
        /// A non-null transition's model is passed to SetTransDurationViewModel.CheckDeleted. The
        /// transition is then removed from the view list only if it is there.
        /// </summary>
        public void RemoveTransitionItem(TransitionItemViewModel item)
        {
            if (item != null)
            {
                SetTransDurationViewModel.CheckDeleted(item.DataModel as TransitionItem);
            }

            if (_viewItemsList.Contains(item))
                _viewItemsList.Remove(item);


        }

        /// <summary>
        /// Only the model is changed. The matching child is removed later, when the model's
        /// CollectionChanged event arrives.
        /// </summary>
        public void RemoveVisualItem(VisualItem item, TrackOperateMode mode = TrackOperateMode.Default, bool changeDuration = true)
        {
            _model.Remove(item, mode, changeDuration);
        }

        public void RemoveAll()
        {
            _model.RemoveAll();
        }


        /// <summary>
        /// Does nothing unless AllowAction holds. Otherwise it converts the pixel offset to a time
        /// at the timeline's zoom and calls the time-based overload; status is not used in this
        /// base version.
        /// </summary>
        public virtual void InsertItems(List<VisualItem> items, double offset, TrackOperateMode mode, DragStatus status)
        {
            if (AllowAction)
            {
                long startPoint = TimeLineConstant.ConvertUIWidthToTime(Timeline.Zoom, offset);
                InsertItems(items, startPoint, mode);
            }
        }

        /// <summary>
        /// Delegates the cut to the model; the resulting item changes come back through
        /// CollectionChanged.
        /// </summary>
        public void CutItem(VisualItem item, long cutTime)
        {
           _model.Cut(item, cutTime);
        }

        /// <summary>
        /// Delegates to the model; the view updates through CollectionChanged.
        /// </summary>
        public void InsertItems(List<VisualItem> items, long startPoint, TrackOperateMode mode)
        {
            _model.Insert(items, startPoint, mode);
        }

        /// <summary>
        /// Item start times arrive relative to startTime and are made absolute in place before the
        /// model shift. For example, an item at 100 with startTime 5000 is inserted at 5100.
        /// </summary>
        public void ShiftInsert(IList<VisualItem> items, long startTime, long shiftDuration)
        {
            foreach (var item in items)
            {
                item.StartTime += startTime;
            }

            _model.ShiftInsert(items, startTime, shiftDuration);
        }

        /// <summary>
        /// Moves the selected items of this track to targetTrack. It returns false if the target is
        /// null, nothing is selected, the move is zero onto the same track, or any item's asset
        /// type is not supported by the target. Before the move, it turns cross transitions shared
        /// with neighbours that stay behind into plain fades, then returns true.
        /// </summary>
        public bool MoveIemsToTrack(TrackViewModel targetTrack, long movePoint, TrackOperateMode trackOperateMode, long shiftStart, long shiftDuration, bool sourceCopy = false)
        {
            if (targetTrack == null)
            {
                return false;
            }

            // Each child is cast to VisualItemViewModel, so every child is expected to be one.
            List<VisualItem> items = Children.Where(item => (item as VisualItemViewModel).IsSelected).Select(item => (item as VisualItemViewModel).DataModel).ToList();

            // Only the first selected item's parent is compared with the target's model.
            if (items.Count == 0 || (movePoint == 0 && items[0].Parent == targetTrack._model))
            {
                return false;
            }

            // Each item needs at least one AssetType flag in common with the target's supported
            // types.
            if (!items.All(item => (item.AssetType & targetTrack.SupportedItemAssetTypes) != 0))
            {
                return false;
            }
            foreach (var item in items)
            {
                var SItem = item as SourceItem;

                if (SItem != null)
                {
                    // If this item's fade-in is a cross transition and the previous item has no
                    // fade-out, the transition becomes the previous item's fade-out. This only
                    // happens when the previous item ends exactly where the transition ends. For
                    // example, a previous item ending at 1000 and a transition starting at 900 for
                    // 100 qualify.
                    if (SItem.FadeInTransition != null && SItem.FadeInTransition.CrossItem != null)
                    {
                        var pItem = _model.GetPreviousItem(SItem) as SourceItem;
                        if (pItem != null)
                        {
                            if (pItem.FadeOutTransition == null && (pItem.StartTime + pItem.Duration == SItem.FadeInTransition.StartTime + SItem.FadeInTransition.Duration))
                            {
                                pItem.FadeOutTransition = SItem.FadeInTransition;
                                pItem.FadeOutTransition.TransitionType = TransitionType.FadeOut;
                                pItem.FadeOutTransition.CrossItem = null;
                                SItem.FadeInTransition = null;
                            }
                        }
                    }


                    // In the same way, a cross fade-in on the next item that points back at this
                    // item, and ends exactly at this item's end, is taken over as this item's own
                    // fade-out.
                    if (SItem.FadeOutTransition == null)
                    {
                        var nItem = _model.GetNextItem(SItem) as SourceItem;
                        if (nItem != null)
                        {
                            if (nItem.FadeInTransition != null)
                            {
                                if (nItem.FadeInTransition.CrossItem == SItem && (nItem.FadeInTransition.StartTime + nItem.FadeInTransition.Duration == SItem.StartTime + SItem.Duration))
                                {
                                    SItem.FadeOutTransition = nItem.FadeInTransition;
                                    SItem.FadeOutTransition.TransitionType = TransitionType.FadeOut;
                                    SItem.FadeOutTransition.CrossItem = null;
                                    nItem.FadeInTransition = null;
                                }
                            }
                        }
                    }
                }
            }
            // ShiftTrack mode shifts while moving; every other mode uses a plain model Move on the
            // target.
            if (trackOperateMode == TrackOperateMode.ShiftTrack)
                targetTrack.ShiftMove(this._model, items, movePoint, shiftStart, shiftDuration, sourceCopy);
            else
                targetTrack.MoveItemsFromTrack(this._model, items, movePoint, trackOperateMode, sourceCopy);
            return true;
        }

        /// <summary>
        /// Moves exactly the given view-models' items, with none of the checks or transition
        /// changes that the first overload makes.
        /// </summary>
        public void MoveIemsToTrack(TrackViewModel targetTrack, long movePoint, TrackOperateMode trackOperateMode, List<VisualItemViewModel> items, long shiftStart, long shiftDuration)
        {
            List<VisualItem> vitems = items.Select(i => i.DataModel).ToList();

            if (trackOperateMode == TrackOperateMode.ShiftTrack)
                targetTrack.ShiftMove(this._model, vitems, movePoint, shiftStart, shiftDuration);
            else
                targetTrack.MoveItemsFromTrack(this._model, vitems, movePoint, trackOperateMode);
        }

        /// <summary>
        /// Delegates to the model's Shift with the same start time and offset.
        /// </summary>
        public void ShiftTrack(long startTime, long shiftOffset)
        {
            _model.Shift(startTime, shiftOffset);
        }

        /// <summary>
        /// Delegates to the model's ShiftRemove with the same start time and offset.
        /// </summary>
        public void ShiftRemove(long startTime, long shiftOffset)
        {
            _model.ShiftRemove(startTime, shiftOffset);
        }

        /// <summary>
        /// Runs on the target track. Besides the moved items, it passes the items currently
        /// selected on this track as allItems.
        /// </summary>
        public void ShiftMove(Track fromTrack, List<VisualItem> items, long moveOffset, long shiftStart, long shiftDuration, bool sourceCopy = false)
        {
            List<VisualItem> allItems = this.Children.Where(item => (item as VisualItemViewModel).IsSelected).Select(item => (item as VisualItemViewModel).DataModel).ToList();

            _model.ShiftMove(fromTrack, items, moveOffset, shiftStart, shiftDuration, allItems, sourceCopy);
        }

        /// <summary>
        /// First adds the given number of empty tracks. It then gathers the selected items from the
        /// video track and its audio track, whichever of the pair this is, and moves them into one
        /// new VideoTrack. Each item is shifted by offsetPoint and inserted with Overlap. The new
        /// track shares this track's undo history and is added to the timeline last.
        /// </summary>
        public void MoveIemsToTrack(TrackOperateMode trackOperateMode, int emptyTrackNumber, long offsetPoint)
        {
            for (var i = 0; i < emptyTrackNumber; i++)
            {
                Timeline.AddTrack(true, true);
            }
            List<VisualItem> visualItems = null;
            List<VisualItem> audioItems = null;
            VideoTrackViewModel fromTrack = null;
            AudioTrackViewModel fromAudioTrack = null;
            if (this is VideoTrackViewModel)
            {
                fromTrack = this as VideoTrackViewModel;
                fromAudioTrack = (this as VideoTrackViewModel).AudioTrack;
                // This is a video track, so its own selection gives the video items and its
                // AudioTrack's selection gives the audio items.
                visualItems = Children.Where(item => (item as VisualItemViewModel).IsSelected).Select(item => (item as VisualItemViewModel).DataModel).ToList();
                if ((this as VideoTrackViewModel).AudioTrack != null)
                {
                    audioItems = fromAudioTrack.Children.Where(item => (item as VisualItemViewModel).IsSelected).Select(item => (item as VisualItemViewModel).DataModel).ToList();
                }
            }
            else
            {
                // Any track that is not a video track is treated as an AudioTrackViewModel. A
                // parent video track is optional; without one, only audio items are moved.
                fromAudioTrack = this as AudioTrackViewModel;
                fromTrack = (this as AudioTrackViewModel).FindParent<VideoTrackViewModel>();
                if (fromTrack != null)
                {
                    visualItems = fromTrack.Children.Where(item => (item as VisualItemViewModel).IsSelected).Select(item => (item as VisualItemViewModel).DataModel).ToList();
                }
                audioItems = Children.Where(item => (item as VisualItemViewModel).IsSelected).Select(item => (item as VisualItemViewModel).DataModel).ToList();

            }

            var newTrack = new VideoTrack();
            newTrack.UndoHistory = History;
            newTrack.IsVisible = true;
            newTrack.AudioTrack.UndoHistory = History;
            newTrack.AudioTrack.IsVisible = true;
            if (visualItems != null)
            {
                foreach (var visulItem in visualItems)
                {
                    // The start time is changed before the item leaves its old track, and the new
                    // start is the one used for the insert.
                    visulItem.StartTime += offsetPoint;
                    fromTrack.RemoveVisualItem(visulItem, trackOperateMode);
                    newTrack.Insert(visulItem, TrackOperateMode.Overlap);
                }
            }
            if (audioItems != null)
            {
                foreach (var audioItem in audioItems)
                {
                    audioItem.StartTime += offsetPoint;
                    fromAudioTrack.RemoveVisualItem(audioItem, trackOperateMode);
                    newTrack.AudioTrack.Insert(audioItem, TrackOperateMode.Overlap);
                }
            }
            Timeline.AddTrack(newTrack);
        }

        public void MoveItemsFromTrack(Track fromTrack, List<VisualItem> items, long movePoint, TrackOperateMode trackOperateMode, bool sourceCopy = false)
        {
            _model.Move(fromTrack, items, movePoint, trackOperateMode, sourceCopy);
        }



        /// <summary>
        /// An audio track nested under a video track reports its parent's index among the
        /// timeline's children; any other track reports its own. IndexOf gives -1 when the track is
        /// not found.
        /// </summary>
        public int GetTrackIndex()
        {
            if (this is AudioTrackViewModel)
            {
                if ((this as AudioTrackViewModel).Parent is VideoTrackViewModel)
                {
                    return Timeline.Children.IndexOf(this.Parent as VideoTrackViewModel);
                }
                else
                {
                    return Timeline.Children.IndexOf(this);
                }
            }
            return Timeline.Children.IndexOf(this);
        }

        /// <summary>
        /// The leftmost dragging item's pixel offset, converted to a time at the current zoom. It
        /// needs the dragging adorner to exist and to hold at least one item, because Min throws on
        /// an empty sequence.
        /// </summary>
        public long GetMovingItemLeftPoint()
        {
            double minOffset = _draggingAdorner.DraggingItems.Min(item => item.StartOffset);

            return TimeLineConstant.ConvertUIWidthToTime(Timeline.Zoom, minOffset);
        }


        /// <summary>
        /// True when the type shares any flag with the track's supported asset types; status is not
        /// used in the base version.
        /// </summary>
        public virtual bool IsSupportDragItem(AssetType type, DragStatus status)
        {
            return ((SupportedItemAssetTypes & type) > 0);
        }


        /// <summary>
        /// The track offset positions away in the timeline's children, or null if out of range or
        /// not a TrackViewModel. For example, index 2 with offset -1 gives child 1, and index 0
        /// with offset -1 gives null.
        /// </summary>
        public virtual TrackViewModel GetAffectedTrack(int offset)
        {
            int thisTrackIndex = GetTrackIndex();

            TimelineViewModel theTimeline = (GetRootElement() as TimelineViewModel);
            TrackViewModel affectedTrack = null;
            thisTrackIndex += offset;
            if (thisTrackIndex >= 0 && thisTrackIndex < theTimeline.Children.Count)
            {
                affectedTrack = theTimeline.Children[thisTrackIndex] as TrackViewModel;
            }

            return affectedTrack;
        }

        /// <summary>
        /// For Add, the drop is allowed if no child covers the time under the pointer, or if the
        /// mode is not Overlap. Replace adds limits on what may replace what. For Move, every
        /// selected item of fromTrack must land clear of this track's unselected items in Overlap
        /// mode. Any other status returns false.
        /// </summary>
        internal virtual bool QueryCanDrop(double offset,
                                        TrackOperateMode mode,
                                        DragStatus status,
                                        TrackViewModel fromTrack,
                                        bool hasAdditionalAudio, DraggingItem dropItem = null)
        {
            bool canDrop = false;

            var theTimeline = Timeline;
            if (status == DragStatus.Add)
            {
                // An item covers time t when start <= t < start + duration. So an item at 100 with
                // duration 200 covers 299 but not 300.
                canDrop = (Children.Count(item => ((VisualItemViewModel)item).StartTime <= TimeLineConstant.ConvertUIWidthToTime(theTimeline.Zoom, offset)
                                                        && ((VisualItemViewModel)item).StartTime + ((VisualItemViewModel)item).Duration > TimeLineConstant.ConvertUIWidthToTime(theTimeline.Zoom, offset)) == 0)
                          || mode != TrackOperateMode.Overlap;


                // In Replace mode canDrop is already true, since the mode is not Overlap. The
                // checks below can only turn it to false, and they are skipped when nothing covers
                // the point or no dropItem is given.
                if (mode == TrackOperateMode.Replace)
                {
                    VisualItemViewModel item = null;

                    foreach (var nItem in Children)
                    {
                        VisualItemViewModel vItem = nItem as VisualItemViewModel;
                        if (vItem != null && (vItem.StartTime <= TimeLineConstant.ConvertUIWidthToTime(theTimeline.Zoom, offset))
                                && (vItem.StartTime + vItem.Duration > TimeLineConstant.ConvertUIWidthToTime(theTimeline.Zoom, offset)))
                        {
                            item = vItem;
                            break;
                        }
                    }

                    if (item != null && dropItem != null)
                    {
                        if ((dropItem.OriginalType & (AssetType.VideoAsset | AssetType.PhotoAsset | AssetType.VideoColorAsset)) == 0)
                        {
                            return false;
                        }
                        if ((item.AssetType & (AssetType.VideoAsset | AssetType.PhotoAsset | AssetType.VideoColorAsset)) == 0)
                        {
                            return false;
                        }
                        SourceItemViewModel source = (item as SourceItemViewModel);
                        if (source != null && source.IsExistPillarBoxEffect)
                        {
                            return false;
                        }
                        if (item.DataModel != null && item.DataModel.ItemType != ItemType.Video && item.DataModel.ItemType != ItemType.VideoColor && item.DataModel.ItemType != ItemType.Photo)
                        {
                            return false;
                        }
                        // A photo can be replaced only by a photo drop, and not if it is linked.
                        if (item.ItemType == ItemType.Photo)
                        {
                            if (dropItem.Type != AssetType.PhotoAsset)
                            {
                                return false;
                            }
                            else if (((SourceItemViewModel)(item)).IsLinked)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // A photo drop cannot replace a video or color item, and any other
                            // item must not be linked.
                            if (dropItem.Type == AssetType.PhotoAsset)
                            {
                                if (item.ItemType == ItemType.Video || item.ItemType == ItemType.VideoColor)
                                {
                                    return false;
                                }
                                else if (((SourceItemViewModel)(item)).IsLinked)
                                {
                                    return false;
                                }
                            }
                        }
                    }

                }
            }
            else if (status == DragStatus.Move)
            {
                // The selected items of the source track, which may be this track itself.
                var tmpItems = fromTrack.Children
                    .Select(item => new { item, vItem = item as VisualItemViewModel })
                    .Where(a => a.vItem.IsSelected)
                    .Select(a => a.vItem).ToList();

                foreach (var item in tmpItems)
                {
                    // The pointer offset works as a displacement added to each item's own start.
                    // For example, an offset worth 500 applied to an item at 1200 tests time 1700.
                    var itemTime = TimeLineConstant.ConvertUIWidthToTime(theTimeline.Zoom, offset) + item.StartTime;
                    canDrop = Children.Count(it => !((it as VisualItemViewModel).IsSelected)
                                                   && ((VisualItemViewModel)it).StartTime <= itemTime
                                                   && ((VisualItemViewModel)it).StartTime + ((VisualItemViewModel)it).Duration > itemTime) == 0
                              || mode != TrackOperateMode.Overlap;
                    // Stops at the first selected item that would land on an unselected item.
                    if (!canDrop)
                        break;
                }

            }

            return canDrop;
        }

        /// <summary>
        /// True when either track is the other's tree parent, for example a video track and the
        /// audio track nested under it.
        /// </summary>
        public bool IsRelativeTrack(TrackViewModel track)
        {
            bool bEqual = false;

            if (track != null)
            {
                bEqual = (this.Parent == track || track.Parent == this);
            }

            return bEqual;
        }

        /// <summary>
        /// Delegates to the model. basicEffectOnly defaults to true and is passed on as it is.
        /// </summary>
        public void ReplaceItem(VisualItem sourceItem, VisualItem targetItem, bool basicEffectOnly = true)
        {
            _model.Replace(sourceItem, targetItem, basicEffectOnly);
        }

        #endregion

        #region draggingAdrner method

        /// <summary>
        /// Converts the view-models to pixel-space dragging items. Items that start past the right
        /// edge of the visible scroll area are dropped; for example, with a viewport 800 wide
        /// scrolled to 400, anything starting beyond 1200 is skipped. If no scroll viewer is found,
        /// every item is kept.
        /// </summary>
        internal virtual void UpdateDraggingAdrner(List<VisualItemViewModel> items, double offset)
        {
            if (IsVisible && _draggingAdorner != null)
            {
                List<DraggingItem> DItems = new List<DraggingItem>();
                var sv = this.View != null ? this.View.FindParentByName("Timeline_ContentTrackScrollViewer") as ScrollViewer : null;
                foreach (VisualItemViewModel item in items)
                {
                    DraggingItem newItem = new DraggingItem();
                    newItem.StartOffset = TimeLineConstant.ConvertTimeToUIWidth(Timeline.Zoom, item.StartTime);
                    newItem.Duration = TimeLineConstant.ConvertTimeToUIWidth(Timeline.Zoom, item.Duration);
                    newItem.Text = item.Name; 
                    if (sv == null || newItem.StartOffset <= sv.ActualWidth + sv.HorizontalOffset)
                    {
                        DItems.Add(newItem);
                    }
                }

                UpdateDraggingAdorner(DItems, offset);
            }
        }

        /// <summary>
        /// For items already in pixel space; it only passes them on when the track is visible,
        /// unlocked and has an adorner.
        /// </summary>
        internal virtual void UpdateDraggingAdrner(List<DraggingItem> items, double offset)
        {
            if (IsVisible && !IsLocked && _draggingAdorner != null)
            {
                UpdateDraggingAdorner(items, offset);
            }
        }

        /// <summary>
        /// Both overloads end here. The adorner is updated with the items and the offset, then made
        /// visible.
        /// </summary>
        internal void UpdateDraggingAdorner(List<DraggingItem> dItems, double offset)
        {
            if (IsVisible && !IsLocked && _draggingAdorner != null)
            {
                _draggingAdorner.UpdateDraggingAdorner(dItems, offset);
                IsDraggingAdornerVisiable = true;
            }
        }

        #endregion

        /// <summary>
        /// The drag time under the drag event, as computed by the event helper.
        /// </summary>
        public virtual double GetDraggingTime(DragEventArgs e)
        {
            return _eventHelper.GetDraggingTime(e);
        }
        #endregion

        #region Update thumbnail status

        /// <summary>
        /// Reached from UpdateThumbNailCommand. Writing ViewMode updates the model and raises the
        /// change.
        /// </summary>
        private void UpdateThumbnailStatus(ThumbNailStatus status)
        {
            ViewMode = status;
        }


        #endregion 
        #region Delete and close gap

        /// <summary>
        /// Finds the empty stretch around _gapPosition and removes it from the whole timeline
        /// model, not only this track, as one undo unit. It does nothing when the license
        /// limitation value is zero or less or when no item starts after the gap.
        /// </summary>
        protected virtual void DeleteAndCloseGap()
        {
            if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.MaxVideoTracks) <= 0)
            {
                return;
            }

            long leftOffset = 0;
            long rightOffset = long.MaxValue;

            foreach (var item in this.Children)
            {
                VisualItemViewModel vItem = item as VisualItemViewModel;
                if (vItem != null)
                {
                    var start = vItem.StartTime;
                    var end = vItem.StartTime + vItem.Duration;
                    // rightOffset becomes the earliest start strictly after the gap, and
                    // leftOffset the latest end strictly before it (0 if none). An item ending or
                    // starting exactly at the gap, or spanning it, sets neither bound.
                    if (start > _gapPosition && start < rightOffset)
                    {
                        rightOffset = start;
                    }
                    else if (end < _gapPosition && end > leftOffset)
                    {
                        leftOffset = end;
                    }
                }
            }
            if (rightOffset != long.MaxValue)
            {
                //找到gap后删除

                TimelineViewModel tmpTimeline = this.FindParent<TimelineViewModel>();
                if (tmpTimeline != null)
                {
                    History.Start("Undo_Unit_TrackDeleteGap", EditingViewSolution.OnTimelineChanged);

                    // Picture-in-picture groups that span the right edge are ungrouped before the
                    // shift is applied.
                    UnGroupPiPByCutTime(rightOffset);

                    // For example, with items at 0–400 and 1000–1500 and the gap at 700, this
                    // removes 600 starting at 400.
                    tmpTimeline.DataModel.ShiftRemove(leftOffset, rightOffset - leftOffset);
                    History.Commit();
                    // The playhead follows the shift. With the example above, 1200 moves to 600,
                    // and 700, which was inside the gap, moves to 400.
                    if (tmpTimeline.CurrentTime > rightOffset)
                    {
                        tmpTimeline.CurrentTime -= rightOffset - leftOffset;
                    }
                    else if (tmpTimeline.CurrentTime > leftOffset)
                    {
                        tmpTimeline.CurrentTime = leftOffset;
                    }
                }
            }
        }

        /// <summary>
        /// For each track in the timeline model, the first picture-in-picture item that strictly
        /// spans cutTime is ungrouped. The loop then goes on to the next track, so at most one item
        /// per track is ungrouped.
        /// </summary>
        private void UnGroupPiPByCutTime(long cutTime)
        {
            TimelineViewModel tmpTimeline = this.FindParent<TimelineViewModel>();
            if (tmpTimeline != null)
            {
                //UnGroup PiP
                foreach (var tmpTrack in tmpTimeline.DataModel.ReadOnlyTracks)
                {
                    foreach (var tmpItem in tmpTrack.ReadOnlyItems)
                    {
                        if (tmpItem.GroupType == ItemGroupType.PictureInPicture && tmpItem.StartTime < cutTime && tmpItem.StartTime + tmpItem.Duration > cutTime)
                        {
                            tmpTimeline.UnGroupInternal(tmpItem);
                            break;
                        }
                    }
                }
            }
        }
        #endregion 
        #region Hide and Lock track

        /// <summary>
        /// Goes through IsItemsVisible, so the license guard and the undo unit apply.
        /// </summary>
        private void HideTrack(object parameter)
        {
            IsItemsVisible = !IsItemsVisible;
        }


        /// <summary>
        /// Goes through IsLocked, so the license guard and the undo unit apply.
        /// </summary>
        private void LockTrack(object parameter)
        {
            IsLocked = !IsLocked;
        }

        #endregion Hide And Lock track

        #region Copy & Paste

        /// <summary>
        /// False when the global paste command cannot execute. Otherwise it is true when there is
        /// no parent timeline, or whatever the timeline says about pasting into this track in
        /// Overlap mode.
        /// </summary>
        protected bool CanPasteCommandExecute()
        {
            if (!(TimelineCommands.PasteItemsCommand.CanExecute(null)))
            {
                return false;
            }

            var tmpTimeline = this.FindParent<TimelineViewModel>();
            return tmpTimeline == null || tmpTimeline.CanItemsPaste(this, TrackOperateMode.Overlap);
        }

        /// <summary>
        /// Rechecks only the global paste command before running it; the track-specific check is
        /// not repeated here.
        /// </summary>
        protected void PasteCommandExecute()
        {
            if (TimelineCommands.PasteItemsCommand.CanExecute(null))
            {
                TimelineCommands.PasteItemsCommand.Execute(null);
            }
        }
        #endregion


        #region Replace audio track sync to video
        /// <summary>
        /// Returns the audio item built for the one given item, or null when none could be built.
        /// That happens for non-source items, assets without an audio stream, and audio with
        /// nothing left after the left offset. As a side effect, a built item is linked to the
        /// source item.
        /// </summary>
        public AudioItem CreateReplacementSourceAudioItem(VisualItem sourceItem)
        {
            List<VisualItem> visualItems = new List<VisualItem>();
            visualItems.Add(sourceItem);
            List<VisualItem> replacementAudioVisualItems = CreateAudioItems(visualItems);
            if (replacementAudioVisualItems.Count == 1)
            {
                return replacementAudioVisualItems.First() as AudioItem;
            }

            return null;
        }

        /// <summary>
        /// Builds a linked audio item for each source item whose media asset has audio. Each one
        /// starts at its source item's start and is trimmed by the same left offset. Source items
        /// are changed in place: links are set, and later items are pushed back by any extra audio
        /// length.
        /// </summary>
        protected List<VisualItem> CreateAudioItems(List<VisualItem> sItems)
        {
            
            List<VisualItem> tmpAudioItems = new List<VisualItem>();
            AudioItem tmpNewAudioItem = null;
            long tmpOffset = 0;

            foreach (var tmpItem in sItems)
            {
                var sItem = tmpItem as SourceItem;
                if (sItem != null)
                {
                    var tmpVAsset = sItem.AssetID.MediaAsset;
                    // The accumulated offset is added to every source item, including those
                    // without audio. For example, if the first item's audio runs 30 past its end,
                    // every later source item starts 30 later.
                    sItem.StartTime += tmpOffset;
                    if (tmpVAsset != null && tmpVAsset.HasAudioStream)
                    {
                        long tmpAudioLeftOffset = sItem.LeftOffset;
                        long tmpAudioMiddleDuration = sItem.Duration;
                        // Audio length after the left trim, from RefTime.DurationToFrameCount with
                        // the item's frame rate. For example, 500 minus a left offset of 50 gives
                        // 450.
                        long tmpAudioDuration = RefTime.DurationToFrameCount(tmpVAsset.AudioStreamDuration, sItem.FrameRate) - tmpAudioLeftOffset;

                        if (tmpAudioDuration > 0)
                        {

                            long tmpAudioRightOffset = sItem.RightOffset;
                            // A right trim is recalculated only if the source had one. With audio
                            // 450 long and an item 300 long, the audio keeps 150 as its right
                            // offset; audio no longer than the item gets 0.
                            if (tmpAudioRightOffset > 0)
                            {
                                if (tmpAudioDuration <= tmpAudioMiddleDuration)
                                {
                                    tmpAudioRightOffset = 0;
                                }
                                else
                                {
                                    tmpAudioRightOffset = tmpAudioDuration - tmpAudioMiddleDuration;
                                }
                            }
                            tmpNewAudioItem = new AudioItem(tmpVAsset.ID, sItem.StartTime, sItem.FrameRate, tmpAudioLeftOffset, tmpAudioRightOffset);
                            tmpNewAudioItem.Label = tmpVAsset.Label2;
                            tmpNewAudioItem.LinkedItem = sItem;
                            // The source and audio items are linked both ways, and the audio takes
                            // over the source's selection state.
                            sItem.LinkedItem = tmpNewAudioItem;
                            tmpNewAudioItem.IsSelected = sItem.IsSelected;
                            tmpAudioItems.Add(tmpNewAudioItem);

                            // Only extra audio length adds to the offset; shorter audio does not
                            // pull later items earlier.
                            if (tmpNewAudioItem.Duration > sItem.Duration)
                            {
                                tmpOffset += tmpNewAudioItem.Duration - sItem.Duration;
                            }
                        }
                    }
                }
            }

            return tmpAudioItems;
        }
        #endregion

        #region helpers

        /// <summary>
        /// Thumbnail maps to Beginning, FirstAndLast to BeginningEnd and FilmStrip to FilmStrip;
        /// any other video mode reads as None.
        /// </summary>
        private static ThumbNailStatus ConvertToThumbNailStatus(TrackVideoViewMode viewMode)
        {
            switch (viewMode)
            {
                case TrackVideoViewMode.Thumbnail:
                    return ThumbNailStatus.Beginning;
                case TrackVideoViewMode.FirstAndLast:
                    return ThumbNailStatus.BeginningEnd;
                case TrackVideoViewMode.FilmStrip:
                    return ThumbNailStatus.FilmStrip;
                default:
                    return ThumbNailStatus.None;
            }

        }
        /// <summary>
        /// Waveform and AudioEnvelope map to their statuses; Nothing and any other value read as
        /// AudioNothing.
        /// </summary>
        private static ThumbNailStatus ConvertToThumbNailStatus(TrackAudioViewMode viewMode)
        {
            switch (viewMode)
            {
                case TrackAudioViewMode.Waveform:
                    return ThumbNailStatus.AudioWaveform;
                case TrackAudioViewMode.AudioEnvelope:
                    return ThumbNailStatus.AudioEnvelope;
                case TrackAudioViewMode.Nothing:
                default:
                    return ThumbNailStatus.AudioNothing;
            }
        }

        /// <summary>
        /// The reverse of the video mapping. None and any audio status become Nothing.
        /// </summary>
        private static TrackVideoViewMode VConvertFromThumbNailStatus(ThumbNailStatus status)
        {
            switch (status)
            {
                case ThumbNailStatus.Beginning:
                    return TrackVideoViewMode.Thumbnail;
                case ThumbNailStatus.BeginningEnd:
                    return TrackVideoViewMode.FirstAndLast;
                case ThumbNailStatus.FilmStrip:
                    return TrackVideoViewMode.FilmStrip;
                default:
                    return TrackVideoViewMode.Nothing;
            }
        }

        /// <summary>
        /// The reverse of the audio mapping. Any status other than AudioWaveform or AudioEnvelope,
        /// including every video status, becomes Nothing.
        /// </summary>
        private static TrackAudioViewMode AConvertFromThumbNailStatus(ThumbNailStatus status)
        {
            switch (status)
            {
                case ThumbNailStatus.AudioWaveform:
                    return TrackAudioViewMode.Waveform;
                case ThumbNailStatus.AudioEnvelope:
                    return TrackAudioViewMode.AudioEnvelope;
                default:
                    return TrackAudioViewMode.Nothing;
            }
        }
        #endregion helpers

        #region INNER CLASSES

        /// <summary>
        /// Changes the track's view mode. It can execute only for a non-null parameter defined in
        /// ThumbNailStatus, such as the enum value itself or its name.
        /// </summary>
        protected class UpdateThumbNailCommand : ViewModelCommandBase<TrackViewModel>
        {
            public UpdateThumbNailCommand(TrackViewModel viewModel)
                : base(viewModel)
            {
            }

            public override bool CanExecuteExternal(object parameter)
            {
                return parameter != null && Enum.IsDefined(typeof(ThumbNailStatus), parameter);
            }

            public override void Execute(object parameter)
            {
                // Parsing the parameter's string form accepts both an enum value and its name.
                ThumbNailStatus status = (ThumbNailStatus)Enum.Parse(typeof(ThumbNailStatus), parameter.ToString());
                viewModel.UpdateThumbnailStatus(status);
            }
        }

        /// <summary>
        /// Turns on rename mode in the event helper, and only while the track is unlocked.
        /// </summary>
        protected class TrackRenameCommand : ViewModelCommandBase<TrackViewModel>
        {
            public TrackRenameCommand(TrackViewModel viewModel)
                : base(viewModel, true)
            {
            }

            public override void Execute(object parameter)
            {
                viewModel._eventHelper.ChangeRenameStatus(true);
            }


            public override bool CanExecuteExternal(object parameter)
            {
                return !viewModel.IsLocked;
            }
        }

        /// <summary>
        /// One choice in the thumbnail menu. It holds the status it applies, the text shown, and
        /// the track it belongs to.
        /// </summary>
        public class ThumbnailStatusItem
        {
            private TrackViewModel _track;
            public ThumbnailStatusItem(TrackViewModel viewModel)
            {
                _track = viewModel;
            }
            public ThumbNailStatus Title { get; set; }
            public string DisplayString { get; set; }

            /// <summary>
            /// Each read returns a new command bound to the owning track; the view passes Title as
            /// its parameter.
            /// </summary>
            public ICommand IUpdateThumbNailCommand
            {
                get
                {
                    return new UpdateThumbNailCommand(_track);
                }
            }

            /// <summary>
            /// Checked when the track's current ViewMode equals this entry's Title. It is worked
            /// out on each read, and no change notification is raised from this class.
            /// </summary>
            public bool IsSelected
            {
                get
                {
                    return _track.ViewMode == Title;
                }
            }
        }
        #endregion
    }
}
