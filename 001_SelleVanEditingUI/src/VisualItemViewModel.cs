/*
 * Wraps one timeline clip model (a VisualItem) as a WPF view model. It forwards the model's
 * properties, mirrors the model's clip markers as ClipMarkerViewModel objects and exposes commands
 * for markers, keyframe paste and favorites. The constructor subscribes to the model's
 * PropertyChanged event and to the marker collection's CollectionChanged event, and Dispose
 * removes both handlers and takes the item out of the timeline's selection. The view element is
 * held only between OnLoaded and OnUnLoaded, and the members that check _view for null do nothing
 * outside that window. Selection spreads to grouped items through SetSelectedContent and
 * UnSetSelected, which use the _isNoSetRelateds flag to stop after one hop. Marker edits go
 * through the model's ClipMarkerManager inside an undo history transaction and need a positive
 * license limit.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.ComponentModel;
using System.Collections.Specialized;

using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;


using SelleVan.Assets.Interface;

using SelleVan.AssetsManager;

using SelleVan.NVResources;

using Ellemex.License;

namespace SelleVan.EditingUI
{
    #region VisualItemViewModel

    /// <summary>
    /// Implements IMagneticObject&lt;long&gt; through GetMagnetPosList, ShowMagnetIndicator and
    /// HideMagnetIndicator. Every time value here is a long in the model's time units, and an item
    /// covers StartTime to StartTime + Duration.
    /// </summary>
    public class VisualItemViewModel : TreeViewItemViewModel, IMagneticObject<long>
    {
        /// <summary>
        /// The clip data this view model reads and writes. It is null only after the parent-only
        /// constructor, which is why several getters test it before use.
        /// </summary>
        protected VisualItem _model;
        /// <summary>
        /// Created by the main constructor. OnLoaded attaches it to the view element and OnUnLoaded
        /// detaches it.
        /// </summary>
        protected ItemEventHelper _itemEventHelper;
        /// <summary>
        /// The element passed to OnLoaded, cleared again by OnUnLoaded. Context menu, adorner and
        /// height logic all depend on it.
        /// </summary>
        protected FrameworkElement _view;

        /// <summary>
        /// Bracket adorners drawn when a snap lands on the start or end edge. They are kept here so
        /// the old one can be removed before a new one is added, and so HideMagnetIndicator can
        /// remove them.
        /// </summary>
        private Adorner leftSideAdorner;
        private Adorner rightSideAdorner;


        /// <summary>
        /// Created lazily by MenuActions. It is emptied whenever a model property changes and on
        /// unload, so the next ContextMenu_Opened rebuilds it through InitContextMenu.
        /// </summary>
        protected ObservableCollection<MenuItemSource> _menuActions;
        /// <summary>
        /// Marker view models in the same order as the model's markers.
        /// VisualItemViewModel_CollectionChanged keeps the two lists aligned index by index.
        /// </summary>
        protected ObservableCollection<ClipMarkerViewModel> _clipMarkers;

        /// <summary>
        /// The lock state lives only in this view model, not in the model.
        /// </summary>
        protected bool _isLocked;
        /// <summary>
        /// True when SetSelectedContent was last given this item as the selected content. It is set
        /// only through the private IsSelectedContent setter.
        /// </summary>
        protected bool _isSelectedContent;

        /// <summary>
        /// One-shot flag set on a related item just before this item calls into it. It makes that
        /// call skip spreading the change back to its own related items, and the call clears the
        /// flag again.
        /// </summary>
        private bool _isNoSetRelateds;

        /// <summary>
        /// Each command is created on the first read of its property. ContextMenu_Opened refreshes
        /// CanExecute only for the commands that already exist.
        /// </summary>
        protected DelegateCommand<object> _pasteCommand;
        protected DelegateCommand<object> _setClipMarkerCommand;
        protected DelegateCommand<object> _previousClipMarkerCommand;
        protected DelegateCommand<object> _nextClipMarkerCommand;
        protected DelegateCommand<object> _deleteClipMarkerCommand;
        protected DelegateCommand<object> _deleteAllClipMarkersCommand;
        protected DelegateCommand<object> _addToFavoritesCommand;

        #region Context Menu Items
        /// <summary>
        /// Context menu labels, read from the resource strings once when the type is initialized.
        /// Subclasses use them when they fill MenuActions in InitContextMenu.
        /// </summary>
        protected static string ClipMenuStringRidBlackBars = Strings.EditingUIRidBlackBars;
        protected static string ClipMenuRemoveFromThisClipOnly = Strings.EditingUIRemoveFromThisClipOnly;
        protected static string ClipMenuRemoveFromAllClips = Strings.EditingUIRemoveFromAllClips;
        protected static string ClipMenuApplyToNewlyAddedClips = Strings.EditingUIApplyToNewlyAddedClips;
        protected static string ClipMenuStringUndoRidBlackBars = Strings.EditingUIUndoRidBlackBars;

        protected static string ClipMenuStringTrim = Strings.Trim;

        protected static string ClipMenuStringCut = Strings.EditingUIClipMenuCut;

        protected static string ClipMenuStringCopy = Strings.EditingUIClipMenuCopy;

        protected static string ClipMenuStringPaste = Strings.EditingUIClipMenuPaste;

        protected static string ClipMenuStringDelete = Strings.EditingUIClipMenuDelete;

        protected static string ClipMenuStringDeleteAndCloseGap = Strings.EditingUIClipMenuDeleteAndCloseGap;

        protected static string ClipMenuStringFade = Strings.EditingUIClipMenuFade;

        protected static string ClipMenuStringFadeIn = Strings.EditingUIClipMenuFadeIn;

        protected static string ClipMenuStringFadeOut = Strings.EditingUIClipMenuFadeOut;

        protected static string ClipMenuStringTimeStretch = Strings.EditingUIClipMenuTimeStretch;

        protected static string ClipMenuStringLabel = Strings.EditingUIClipMenuLabel;

        protected static string ClipMenuStringSetDuration = Strings.EditingUIClipMenuSetDuration;

        protected static string ClipMenuStringSetTransition = Strings.EditingUIClipMenuSetTransition;

        protected static string ClipMenuStringDetect = Strings.EditingUIClipMenuDetect;

        protected static string ClipMenuStringScene = Strings.EditingUIClipMenuScene;

        protected static string ClipMenuStringAdSpotter = Strings.EditingUIClipMenuAdSpotter;

        protected static string ClipMenuStringMusicGrabber = Strings.EditingUIClipMenuMusicGrabber;

        protected static string ClipMenuStringShowEffectTrack = Strings.EditingUIClipMenuShowEffectTracks;
        protected static string ClipMenuStringHideEffectTrack = Strings.EditingUIClipMenuHideEffectTracks;
        protected static string ClipMenuStringShowWaveForm = Strings.EditingUIClipMenuShowWaveform;
        protected static string ClipMenuStringHideWaveForm = Strings.EditingUIClipMenuHideWaveform;

        protected static string ClipMenuStringDeleteAllEffects = Strings.EditingUIClipMenuDeleteAllEffects;

        protected static string ClipMenuDetectMenuBeatDetection = Strings.EditingUIDetectMenuBeatDetection;

        protected static string ClipMenuStringAudioStream = Strings.EditingUIClipMenuAudioStream;

        #region Keyframe Menu
        /// <summary>
        /// Labels for the keyframe submenu.
        /// </summary>
        protected static string ClipMenuStringKeyframes = Strings.EditingUIClipMenuKeyframes;
        protected static string ClipMenuStringSetKeyframe = Strings.EditingUIClipMenuSetKeyframe;
        protected static string ClipMenuStringSelectKeyframe = Strings.EditingUIClipMenuSelectKeyframe;
        protected static string ClipMenuStringSelectAllKeyframes = Strings.EditingUIClipMenuSelectAllKeyframes;
        protected static string ClipMenuStringGoPrevioustKeyframe = Strings.EditingUIClipMenuGoPreviousKeyframe;
        protected static string ClipMenuStringGoNextKeyframe = Strings.EditingUIClipMenuGoNextKeyframe;
        protected static string ClipMenuStringDeletetKeyframe = Strings.EditingUIClipMenuDeleteKeyframe;
        protected static string ClipMenuStringDeleteAllKeyframes = Strings.EditingUIClipMenuDeleteAllKeyframes;

        #endregion

        #region Clip Marker Menu

        /// <summary>
        /// Labels for the clip marker submenu, whose actions map to the marker commands below.
        /// </summary>
        protected static string ClipMenuStringClipMarker = Strings.EditingUIMenuClipMarker;

        protected static string ClipMenuStringSetMarker = Strings.EditingUIMenuSetClipMarker;

        protected static string ClipMenuStringPreviousMarker = Strings.EditingUIMenuPreviousClipMarker;

        protected static string ClipMenuStringNextMarker = Strings.EditingUIMenuNextClipMarker;

        protected static string ClipMenuStringDeleteMarker = Strings.EditingUIMenuDeleteClipMarker;

        protected static string ClipMenuStringDeleteAllMarkers = Strings.EditingUIMenuDeleteAllClipMarker;

        #endregion

        /// <summary>
        /// Labels for the favorites, motion tracker and photo editing entries.
        /// </summary>
        protected static string ClipMenuStringAddToFavorite = Strings.EditingUIMenuAddToFavorites;
        protected static string ClipMenuStringMotionTracker = Strings.EditingUIMotionTracker;
        protected static string ClipMenuStringPhotoSnap = Strings.EditImageWithPSN;
        #endregion

        /// <summary>
        /// Builds marker view models for the markers already present before subscribing, so later
        /// notifications apply by index on top of that snapshot. ItemEventHelper is created last
        /// because Timeline and ParentTrack are found by walking up the parent chain that
        /// base(parent) set.
        /// </summary>
        public VisualItemViewModel(VisualItem item, TreeViewItemViewModel parent)
            : base(parent)
        {
            _model = item;

            // Adds the markers in the model's order, because the CollectionChanged handler uses
            // the model's indexes directly on ClipMarkers.
            foreach (Marker marker in item.ClipMarkerManager.ReadOnlyMarkers)
            {
                ClipMarkers.Add(new ClipMarkerViewModel(this, marker));
            }
            ((INotifyCollectionChanged)item.ClipMarkerManager.ReadOnlyMarkers).CollectionChanged += VisualItemViewModel_CollectionChanged;

            // Every model property change is passed on to bindings and to OnModelPropertyChanged,
            // by way of VisuaiItem_PropertyChanged.
            _model.PropertyChanged += VisuaiItem_PropertyChanged;
            ItemEventHelper = new ItemEventHelper(Timeline, ParentTrack, this);
        }


        /// <summary>
        /// Leaves _model and ItemEventHelper unset. IsSelected, ThumbnailSource, GroupType, GroupID
        /// and IsRidBlackEdge check _model and return defaults in that case.
        /// </summary>
        public VisualItemViewModel(TreeViewItemViewModel parent)
            : base(parent)
        {
        }


        #region NDO

        /// <summary>
        /// The model's undo history. AddClipMarker, RemoveClipMarker and RemoveAllClipMarkers wrap
        /// their change in Start and Commit on it, so each one becomes a single undo step.
        /// </summary>
        public SelleVan.Utilities.UndoRedo.History History
        {
            get
            {
                return _model.UndoHistory;
            }
        }
        #endregion


        public string Description
        {
            get
            {
                return _model.Description;
            }
            set
            {
                _model.Description = value;
            }
        }

        /// <summary>
        /// Locking hides the view's context menu and deselects this item, together with its grouped
        /// items through UnSetSelected. Unlocking shows the menu again. With no view loaded, only
        /// the flag changes before the notification is raised.
        /// </summary>
        public virtual bool IsLocked
        {
            get
            {
                return _isLocked;
            }
            set
            {
                _isLocked = value;

                if (_view != null)
                {
                    if (value)
                    {
                        _view.ContextMenu.Visibility = Visibility.Hidden;

                        UnSetSelected();
                    }
                    else
                    {
                        _view.ContextMenu.Visibility = Visibility.Visible;
                    }
                }
                OnPropertyChanged("IsLocked");
            }
        }

        /// <summary>
        /// Never returns null: an empty collection is created on first access or after OnUnLoaded
        /// has dropped the old one.
        /// </summary>
        public ObservableCollection<MenuItemSource> MenuActions
        {
            get
            {
                if (_menuActions == null)
                {
                    _menuActions = new ObservableCollection<MenuItemSource>();
                }
                return _menuActions;
            }
        }

        /// <summary>
        /// Model access used by ItemID, AssetID and ItemType. It is virtual, so an override changes
        /// what those three report.
        /// </summary>
        internal virtual VisualItem DataModel
        {
            get
            {
                return _model;
            }
        }

        /// <summary>
        /// The item that stands for this one in selection. The base class returns itself. Selection
        /// code adds to Timeline.SelectItems only when SelectItem == this, and SetSelectedContent
        /// checks the lock on SelectItem, so an override that returns another item keeps this one
        /// out of that list and takes that item's lock state.
        /// </summary>
        public virtual VisualItemViewModel SelectItem
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Passed straight to the model. StartTime + Duration is the item's end, used by magnet
        /// positions and the marker range checks.
        /// </summary>
        public virtual long Duration
        {
            get
            {
                return _model.Duration;
            }
            set
            {
                _model.Duration = value;
            }
        }

        /// <summary>
        /// Passed straight to the model. GetItemInfo reports this value as the offset.
        /// </summary>
        public virtual long LeftOffset
        {
            get
            {
                return _model.LeftOffset;
            }
            set
            {
                _model.LeftOffset = value;
            }
        }

        public virtual long RightOffset
        {
            get
            {
                return _model.RightOffset;
            }
            set
            {
                _model.RightOffset = value;
            }
        }

        /// <summary>
        /// Height of the first row of the element named "MainGrid" in the view. It falls back to
        /// ActualHeight when there is no such grid or it has no rows, and it reads _view, so it
        /// needs a loaded view.
        /// </summary>
        public double ActualContentHeight
        {
            get
            {
                Grid grid = _view.FindName("MainGrid") as Grid;
                if (grid != null && grid.RowDefinitions != null && grid.RowDefinitions.Count > 0)
                {
                    return grid.RowDefinitions[0].ActualHeight;
                }

                return ActualHeight;
            }
        }

        /// <summary>
        /// The smaller of the view's height and the parent track's height. For example, a view of
        /// 80 in a track of 60 gives 60. This value sizes the bracket adorners.
        /// </summary>
        public double ActualHeight
        {
            get
            {
                return Math.Min(_view.ActualHeight, ParentTrack.ActualHeight);
            }
        }

        /// <summary>
        /// Stored in the model and false when there is no model. The setter is private, so from
        /// this class only SetSelectedContent and UnSetSelected change it. The model's IsSelected
        /// change then comes back through OnModelPropertyChanged.
        /// </summary>
        public virtual bool IsSelected
        {
            get
            {
                return (_model != null) && _model.IsSelected;
            }

            private set
            {
                if (_model != null)
                {
                    _model.IsSelected = value;
                }
            }
        }

        /// <summary>
        /// Null when the item is not under a track, which several callers check before use.
        /// </summary>
        public TimelineViewModel Timeline
        {
            get
            {
                if (ParentTrack != null)
                {
                    return ParentTrack.Timeline;
                }
                return null;
            }
        }

        /// <summary>
        /// Walks up the parent chain on every read rather than caching the result.
        /// </summary>
        internal TrackViewModel ParentTrack
        {
            get
            {
                return FindParent<TrackViewModel>();
            }
        }

        public FrameworkElement View
        {
            get
            {
                return _view;
            }
        }

        public virtual FrameSource ThumbnailSource
        {
            get
            {
                if (_model != null)
                {
                    return _model.ThumbnailSource;
                }
                return null;
            }
        }
        /// <summary>
        /// Passed straight to the model. AutomationId returns the same value.
        /// </summary>
        public virtual string Name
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

        public override string AutomationId
        {
            get
            {
                return Name;
            }
        }

        public virtual long StartTime
        {
            get
            {
                return _model.StartTime;
            }
            set
            {
                _model.StartTime = value;
            }
        }

        public virtual AssetType AssetType
        {
            get
            {
                return _model.AssetType;
            }
        }

        /// <summary>
        /// Counts every marker view model, valid or not. The marker commands, by contrast, only
        /// look at markers whose IsValid is true.
        /// </summary>
        public bool IsHasClipMarker
        {
            get
            {
                if (_clipMarkers != null && _clipMarkers.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public ObservableCollection<ClipMarkerViewModel> ClipMarkers
        {
            get
            {
                if (_clipMarkers == null)
                {
                    _clipMarkers = new ObservableCollection<ClipMarkerViewModel>();
                }
                return _clipMarkers;
            }
        }

        /// <summary>
        /// Raises a change notification so bindings see a helper that was replaced.
        /// </summary>
        public ItemEventHelper ItemEventHelper
        {
            get
            {
                return _itemEventHelper;
            }

            set
            {
                _itemEventHelper = value;
                OnPropertyChanged("ItemEventHelper");
            }
        }

        /// <summary>
        /// Inclusive at both ends. With StartTime 100 and Duration 50 it is true for current times
        /// 100 through 150, while CanSetClipMarkerCommandExecute only accepts 101 through 149.
        /// </summary>
        public bool IsAddMarkerAvailable
        {
            get
            {
                TimelineViewModel timeline = Timeline;
                if (timeline != null && timeline.CurrentTime >= this.StartTime && timeline.CurrentTime <= this.StartTime + this.Duration)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Raises IsSelectedContent only when the value actually changes.
        /// </summary>
        public virtual bool IsSelectedContent
        {
            get
            {
                return _isSelectedContent;
            }

            private set
            {
                if (_isSelectedContent != value)
                {
                    _isSelectedContent = value;
                    OnPropertyChanged("IsSelectedContent");
                }
            }
        }

        /// <summary>
        /// Getter gives None without a model. Setting any type other than Associated also clears
        /// IsRidBlackEdge, so through this setter that flag stays true only while the group type is
        /// Associated.
        /// </summary>
        public ItemGroupType GroupType
        {
            get
            {
                return (_model != null) ? _model.GroupType : ItemGroupType.None;
            }
            set
            {
                if (_model != null)
                {
                    _model.GroupType = value;
                    if (value != ItemGroupType.Associated && IsRidBlackEdge)
                    {
                        this.IsRidBlackEdge = false;
                    }
                }
            }
        }

        /// <summary>
        /// Guid.Empty without a model. Both this value and GroupType must be set for IsGrouped to
        /// be true.
        /// </summary>
        public Guid GroupID
        {
            get
            {
                return (_model != null) ? _model.GroupID : Guid.Empty;
            }
            set
            {
                if (_model != null)
                {
                    _model.GroupID = value;
                }
            }
        }

        /// <summary>
        /// Stored in the model and false when there is no model. The GroupType setter clears it
        /// when the type changes away from Associated.
        /// </summary>
        public bool IsRidBlackEdge
        {
            get
            {
                return (_model != null) ? _model.IsRidBlackEdge : false;
            }
            set
            {
                if (_model != null)
                {
                    _model.IsRidBlackEdge = value;
                }
            }
        }

        /// <summary>
        /// Needs a group type other than None and a non-empty GroupID. For example, Associated with
        /// Guid.Empty counts as not grouped.
        /// </summary>
        public bool IsGrouped
        {
            get
            {
                return (this.GroupType != ItemGroupType.None && this.GroupID != Guid.Empty);
            }
        }

        /// <summary>
        /// Cut, roll and slip are refused for grouped items and for composite models. CanTrim below
        /// only refuses grouped items.
        /// </summary>
        public virtual bool CanCut
        {
            get
            {
                return !IsGrouped && (!(_model is CompositeItem));
            }
        }

        public virtual bool CanRoll
        {
            get
            {
                return !IsGrouped && (!(_model is CompositeItem));
            }
        }

        public virtual bool CanSlip
        {
            get
            {
                return !IsGrouped && (!(_model is CompositeItem));
            }
        }

        public virtual bool CanTrim
        {
            get
            {
                return !IsGrouped;
            }
        }

        /// <summary>
        /// Read through DataModel rather than _model, so an override of DataModel changes the
        /// reported id.
        /// </summary>
        public virtual ItemId ItemID
        {
            get
            {
                return DataModel.ItemID;
            }
        }

        public AssetId AssetID
        {
            get
            {
                return DataModel.AssetID;
            }
        }

        public ItemType ItemType
        {
            get
            {
                return DataModel.ItemType;
            }
        }

        /// <summary>
        /// Backed by IsTrimmingProperty, registered at the end of the class with a default of
        /// false.
        /// </summary>
        public bool IsTrimming
        {
            get
            {
                return (bool)GetValue(IsTrimmingProperty);
            }
            set
            {
                SetValue(IsTrimmingProperty, value);
            }
        }

        /// <summary>
        /// Backed by IsSupportItemHoveringProperty, whose default is false.
        /// </summary>
        public bool IsSupportItemHovering
        {
            get
            {
                return (bool)GetValue(IsSupportItemHoveringProperty);
            }
            set
            {
                SetValue(IsSupportItemHoveringProperty, value);
            }
        }

        #region command
        /// <summary>
        /// Returns a new command on every read. OnLoaded only acts when the command parameter is a
        /// FrameworkElement.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoaded);
            }
        }

        /// <summary>
        /// Returns a new command on every read. It runs OnUnLoaded, which works on the stored _view
        /// and ignores the parameter.
        /// </summary>
        public ICommand UnLoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnLoaded);
            }
        }

        /// <summary>
        /// Expects a Brush as the parameter; SetClipMarkerCommandExecute turns the brush into the
        /// marker type.
        /// </summary>
        public ICommand ISetClipMarkerCommand
        {
            get
            {
                if (_setClipMarkerCommand == null)
                {
                    _setClipMarkerCommand = new DelegateCommand<object>((param) => SetClipMarkerCommandExecute(param), param => CanSetClipMarkerCommandExecute(param));
                }
                return _setClipMarkerCommand;
            }
        }

        /// <summary>
        /// Jumps the timeline's current time to the nearest valid marker before it.
        /// </summary>
        public ICommand IPreviousClipMarkerCommand
        {
            get
            {
                if (_previousClipMarkerCommand == null)
                {
                    _previousClipMarkerCommand = new DelegateCommand<object>((param) => PreviousClipMarkerCommandExecute(param), param => CanPreviousClipMarkerCommandExecute(param));
                }
                return _previousClipMarkerCommand;
            }
        }

        /// <summary>
        /// Jumps the timeline's current time to the nearest valid marker after it.
        /// </summary>
        public ICommand INextClipMarkerCommand
        {
            get
            {
                if (_nextClipMarkerCommand == null)
                {
                    _nextClipMarkerCommand = new DelegateCommand<object>((param) => NextClipMarkerCommandExecute(param), param => CanNextClipMarkerCommandExecute(param));
                }
                return _nextClipMarkerCommand;
            }
        }
        /// <summary>
        /// Removes the valid marker that sits exactly at the current time.
        /// </summary>
        public ICommand IDeleteClipMarkerCommand
        {
            get
            {
                if (_deleteClipMarkerCommand == null)
                {
                    _deleteClipMarkerCommand = new DelegateCommand<object>((param) => DeleteClipMarkerCommandExecute(param), param => CanDeleteClipMarkerCommandExecute(param));
                }
                return _deleteClipMarkerCommand;
            }
        }

        /// <summary>
        /// Removes every marker of this item in one undo step.
        /// </summary>
        public ICommand IDeleteAllClipMarkersCommand
        {
            get
            {
                if (_deleteAllClipMarkersCommand == null)
                {
                    _deleteAllClipMarkersCommand = new DelegateCommand<object>((param) => DeleteAllClipMarkersCommandExecute(param), param => CanDeleteAllClipMarkersCommandExecute(param));
                }
                return _deleteAllClipMarkersCommand;
            }
        }

        /// <summary>
        /// Ignores the parameter and forwards to the global paste command, but only while keyframes
        /// are on the clipboard and can be pasted onto this item.
        /// </summary>
        public ICommand IPasteItemsCommand
        {
            get
            {
                if (_pasteCommand == null)
                {
                    _pasteCommand = new DelegateCommand<object>((param) => PasteCommandExecute(),
                                                                param => CanPasteCommandExecute());
                }
                return _pasteCommand;
            }
        }

        /// <summary>
        /// Ignores the parameter. In this class CanAddToFavorites always allows it.
        /// </summary>
        public ICommand AddToFavoritesCommand
        {
            get
            {
                if (_addToFavoritesCommand == null)
                {
                    _addToFavoritesCommand = new DelegateCommand<object>((param) => AddToFavorites(),
                                                                param => CanAddToFavorites());
                }
                return _addToFavoritesCommand;
            }
        }
        #endregion



        #region Public Method
        /// <summary>
        /// Removes this item from the timeline selection and unsubscribes from the model's events,
        /// so the model no longer calls into this instance after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TimelineViewModel timeline = this.Timeline;

                if (timeline != null &&
                    timeline.SelectItems.Contains(this))
                {
                    timeline.SelectItems.Remove(this);
                }

                if (_model != null)
                {
                    _model.PropertyChanged -= VisuaiItem_PropertyChanged;

                    ((INotifyCollectionChanged)_model.ClipMarkerManager.ReadOnlyMarkers).CollectionChanged -= VisualItemViewModel_CollectionChanged;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The two positions other items snap to: start and end. For example, StartTime 200 and
        /// Duration 300 give [200, 500].
        /// </summary>
        public virtual List<long> GetMagnetPosList()
        {
            return new List<long> { StartTime, StartTime + Duration };
        }

        /// <summary>
        /// A magnetedPos of -1 means no snap, and nothing is drawn. A position equal to StartTime
        /// gets a left bracket; one equal to the end gets a right bracket; any other value draws
        /// nothing. When Duration is 0 both edges are equal and only the left branch runs.
        /// Transition items get half brackets. The old adorner on that side is removed first so
        /// repeated calls do not stack. The action argument is not read here.
        /// </summary>
        public virtual void ShowMagnetIndicator(long magnetedPos, TimelineMagnetAction action)
        {
            if (magnetedPos == -1)
            {
                return;
            }

            if (_view != null)
            {
                if (magnetedPos == StartTime)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(_view);
                    if (layer != null)
                    {
                        if (leftSideAdorner != null)
                        {
                            layer.Remove(leftSideAdorner);
                            leftSideAdorner = null;
                        }
                        if (this is TransitionItemViewModel)
                        {
                            leftSideAdorner = new LeftHalfBracketAdorner(_view, ActualHeight);
                        }
                        else
                        {
                            leftSideAdorner = new LeftBracketAdorner(_view, ActualHeight);
                        }

                        layer.Add(leftSideAdorner);
                        // Set only when an adorner was actually added to a layer.
                        IsShowMagnetIndicator = true;
                    }
                }
                else if (magnetedPos == StartTime + Duration)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(_view);
                    if (layer != null)
                    {
                        if (rightSideAdorner != null)
                        {
                            layer.Remove(rightSideAdorner);
                            rightSideAdorner = null;
                        }

                        if (this is TransitionItemViewModel)
                        {
                            rightSideAdorner = new RightHalfBracket(_view, ActualHeight);
                        }
                        else
                        {
                            rightSideAdorner = new RightBracketAdorner(_view, ActualHeight);
                        }

                        layer.Add(rightSideAdorner);
                        IsShowMagnetIndicator = true;
                    }
                }
            }
        }

        /// <summary>
        /// Removes both bracket adorners if the view has an adorner layer. The action argument is
        /// not read.
        /// </summary>
        public virtual void HideMagnetIndicator(TimelineMagnetAction action)
        {
            if (_view != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(_view);
                if (layer != null)
                {
                    if (leftSideAdorner != null)
                    {
                        layer.Remove(leftSideAdorner);
                        leftSideAdorner = null;
                    }

                    if (rightSideAdorner != null)
                    {
                        layer.Remove(rightSideAdorner);
                        rightSideAdorner = null;
                    }

                }
            }
        }

        public bool IsShowMagnetIndicator { get; set; }

        /// <summary>
        /// Delegates to the parent track; the offset is interpreted there.
        /// </summary>
        public TrackViewModel GetAffectedTrack(int offset)
        {
            return ParentTrack.GetAffectedTrack(offset);
        }

        /// <summary>
        /// Fills the ref arguments from the model: the media file's full name, the start, the left
        /// offset as the offset, the duration and the native media duration.
        /// </summary>
        public void GetItemInfo(ref string filePath, ref long startTime, ref long offset, ref long duration, ref long nativeDuration)
        {
            filePath = _model.AssetID.MediaAsset.FullName;
            startTime = _model.StartTime;
            offset = _model.LeftOffset;
            duration = _model.Duration;
            nativeDuration = _model.NativeMediaDuration;
        }


        /// <summary>
        /// For an IsSelected change, it keeps Timeline.SelectItems in step with the model. For a
        /// ZoomRatio change on a stretchable model, it asks the timeline to keep the time cursor
        /// inside this item. Any property change then clears MenuActions so the context menu is
        /// rebuilt with fresh state the next time it opens.
        /// </summary>
        protected virtual void OnModelPropertyChanged(string name)
        {
            if (string.Equals("IsSelected", name))
            {
                if (IsSelected)
                {
                    // Added only when this item stands for itself in selection and is not already
                    // listed. Otherwise, for example when it is already selected, the branch below
                    // publishes a selection-changed event with null arguments instead.
                    if (this.SelectItem == this &&
                        !Timeline.SelectItems.Contains(this))
                    {
                        Timeline.SelectItems.Add(this);
                    }
                    else
                    {
                        EditingSolution.GetEvent<MovieSelectedChangedEvent>().Publish(new MovieSelectedChangedEventArgs(null, null));
                    }
                }
                else
                {
                    // Removed only when this item stands for itself and is actually in the list.
                    if (this.SelectItem == this &&
                        Timeline.SelectItems.Contains(this))
                    {
                        Timeline.SelectItems.Remove(this);
                    }
                }
            }
            else if (string.Equals(name, "ZoomRatio"))
            {
                // Only stretchable models get their cursor pulled back in, and only when there is
                // a timeline ancestor.
                if (DataModel is IStretchableItem)
                {
                    TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
                    if (timeline != null)
                    {
                        timeline.MakeTimeCursorInItem(this);
                    }
                }
            }

            if (MenuActions != null)
            {
                MenuActions.Clear();
            }
        }


        /// <summary>
        /// Called once the item sits in a track. A model that is already selected gets registered
        /// in Timeline.SelectItems and then goes through SetSelectedContent, which marks it as the
        /// selected content and also selects its grouped items.
        /// </summary>
        internal virtual void OnAddedToTrack()
        {
            if (IsSelected &&
                this.SelectItem == this &&
                !Timeline.SelectItems.Contains(this))
            {
                Timeline.SelectItems.Add(this);
            }
            if (IsSelected)
            {
                SetSelectedContent(this);
            }
        }

        /// <summary>
        /// leftTrim picks the edge that moves, and the offset is applied by the model.
        /// </summary>
        internal void Trim(bool leftTrim, long offset)
        {
            _model.Trim(leftTrim, offset);
        }

        /// <summary>
        /// Shifts which part of the source is shown; the work is done by the model.
        /// </summary>
        internal void Slip(long offset)
        {
            _model.Slip(offset);
        }

        #endregion


        #region Protect functions
        /// <summary>
        /// Hook for subclasses to fill MenuActions. ContextMenu_Opened calls it whenever
        /// MenuActions is empty.
        /// </summary>
        protected virtual void InitContextMenu()
        {
        }

        /// <summary>
        /// Raises the same property name on this view model first, so bindings update before
        /// OnModelPropertyChanged acts on the change.
        /// </summary>
        protected void VisuaiItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
            OnModelPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// event
        /// </summary>
        /// <param name="sender"></param>
        protected virtual void OnLoaded(object sender)
        {
            // Only a FrameworkElement sender becomes the view. The context menu's Opened handler
            // is hooked here, so menu items are built the first time the menu opens rather than at
            // load.
            FrameworkElement ele = sender as FrameworkElement;
            if (ele != null)
            {
                _view = ele;
                ItemEventHelper.AttachUIEvent(ele);

                if (ele.ContextMenu != null)
                {
                    ele.ContextMenu.Opened += ContextMenu_Opened;
                }
            }
        }

        /// <summary>
        /// Undoes OnLoaded: it detaches the event helper and unhooks the menu handler. MenuActions
        /// is dropped only when the view has a context menu. With no stored view it does nothing.
        /// </summary>
        protected virtual void OnUnLoaded(object sender)
        {

            if (_view != null)
            {
                ItemEventHelper.DetachUIEvent(_view);
                if (_view.ContextMenu != null)
                {
                    _view.ContextMenu.Opened -= ContextMenu_Opened;

                    MenuActions.Clear();
                    _menuActions = null;
                }
                _view = null;
            }
        }

        /// <summary>
        /// Builds the menu if it is empty, refreshes the enabled state of the menu entries, and
        /// then raises CanExecuteChanged on each command created so far. That is needed because the
        /// marker commands depend on the current time and paste depends on the clipboard, and
        /// neither raises a notification on its own.
        /// </summary>
        protected virtual void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (MenuActions.Count <= 0)
            {
                InitContextMenu();
            }

            ContextMenu menu = sender as ContextMenu;
            if (menu != null)
            {
                ContextMenuHelper.UpdateContextMenuEnabled(menu);
            }

            if (_pasteCommand != null)
            {
                _pasteCommand.RaiseCanExecuteChanged();
            }

            if (_setClipMarkerCommand != null)
            {
                _setClipMarkerCommand.RaiseCanExecuteChanged();
            }

            if (_previousClipMarkerCommand != null)
            {
                _previousClipMarkerCommand.RaiseCanExecuteChanged();
            }

            if (_nextClipMarkerCommand != null)
            {
                _nextClipMarkerCommand.RaiseCanExecuteChanged();
            }

            if (_deleteClipMarkerCommand != null)
            {
                _deleteClipMarkerCommand.RaiseCanExecuteChanged();
            }

            if (_deleteAllClipMarkersCommand != null)
            {
                _deleteAllClipMarkersCommand.RaiseCanExecuteChanged();
            }

            if (_addToFavoritesCommand != null)
            {
                _addToFavoritesCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The parent track removes the model itself; mode tells the track how to handle the
        /// removal.
        /// </summary>
        public virtual void RemoveItSelf(TrackOperateMode mode)
        {
            ParentTrack.RemoveVisualItem(_model, mode);
        }

        /// <summary>
        /// Unless SelectItem is locked, it selects this item and sets IsSelectedContent when
        /// selectedContent is this item. Related items are then visited even when the lock skipped
        /// the first step. Example: for grouped A and B, A.SetSelectedContent(A) marks A as
        /// content, sets B's flag and calls B.SetSelectedContent(B). B is selected as content too,
        /// then sees its flag, clears it and returns without calling back into A.
        /// </summary>
        internal virtual void SetSelectedContent(VisualItemViewModel selectedContent)
        {
            if (!SelectItem.IsLocked)
            {
                IsSelected = true;

                IsSelectedContent = (selectedContent == this);
            }

            // set related item selected
            if (_isNoSetRelateds)
            {
                _isNoSetRelateds = false;
                return;
            }

            // Null when this item is not grouped, so the loop is skipped.
            List<VisualItemViewModel> relateds = GetRelatedItems();
            if (relateds != null)
            {
                foreach (VisualItemViewModel item in relateds)
                {
                    // The flag must be set before the call so that the related item stops after
                    // updating itself.
                    item._isNoSetRelateds = true;
                    // Related items become selected content only when this one is; otherwise they
                    // get null and are merely selected.
                    item.SetSelectedContent(IsSelectedContent ? item : null);
                }
            }
        }

        /// <summary>
        /// Clears both selection flags without checking the lock, then deselects grouped items one
        /// hop deep using the same flag as SetSelectedContent.
        /// </summary>
        internal virtual void UnSetSelected()
        {
            IsSelected = false;
            IsSelectedContent = false;

            // set related item selected
            if (_isNoSetRelateds)
            {
                _isNoSetRelateds = false;
                return;
            }
            List<VisualItemViewModel> relateds = GetRelatedItems();
            if (relateds != null)
            {
                foreach (VisualItemViewModel item in relateds)
                {
                    item._isNoSetRelateds = true;
                    item.UnSetSelected();
                }
            }
        }

        /// <summary>
        /// Returns null when not grouped. Otherwise it returns every other item on the timeline
        /// with the same GroupID and GroupType, each listed once. The list is empty when there is
        /// no timeline.
        /// </summary>
        internal virtual List<VisualItemViewModel> GetRelatedItems()
        {
            if (!this.IsGrouped)
            {
                return null;
            }

            List<VisualItemViewModel> results = new List<VisualItemViewModel>();
            if (Timeline != null)
            {
                foreach (VisualItemViewModel item in Timeline.GetAllItems())
                {
                    if (item != null &&
                        item != this &&
                        item.GroupID == this.GroupID &&
                        item.GroupType == this.GroupType &&
                        !results.Contains(item))
                    {
                        results.Add(item);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// All three must hold: the global paste command can run, the timeline's copy format is
        /// KeyFrame, and the timeline accepts pasting those keyframes onto this item in Add mode.
        /// Without a timeline ancestor the result is false.
        /// </summary>
        protected virtual bool CanPasteCommandExecute()
        {
            if (!TimelineCommands.PasteItemsCommand.CanExecute(null))
            {
                return false;
            }

            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null && timeline.CopyFormat != CopyFormat.KeyFrame)
            {
                return false;
            }

            return (timeline != null && timeline.CanKeyFramesPaste(this, TrackOperateMode.Add));
        }

        /// <summary>
        /// Checks CanExecute again right before running, because the clipboard may have changed
        /// since the menu was refreshed.
        /// </summary>
        protected virtual void PasteCommandExecute()
        {
            if (TimelineCommands.PasteItemsCommand.CanExecute(null))
            {
                TimelineCommands.PasteItemsCommand.Execute(null);
            }
        }


        /// <summary>
        /// A custom item is added to favorites by its effect type and custom name. Any other item
        /// marks its effect asset as a favorite, and nothing happens when it has no effect asset.
        /// </summary>
        protected virtual void AddToFavorites()
        {
            if (_model != null)
            {
                ICustomizableItem customItem = _model as ICustomizableItem;
                if (customItem != null && customItem.IsCustom)
                {
                    CustomEffectHelper.AddMyEffectToFavorite(_model.AssetID.EffectAsset.Type, customItem.CustomName);
                }
                else
                {
                    IEffectAsset effect = _model.AssetID.EffectAsset;
                    if (effect != null)
                    {
                        effect.IsFavorite = true;
                    }
                }
            }
        }

        /// <summary>
        /// Always true in this class; subclasses can override it to restrict favorites.
        /// </summary>
        protected virtual bool CanAddToFavorites()
        {
            return true;
        }
        /// <summary>
        /// Moves the time ruler indicator to the previous clip marker.
        /// </summary>
        /// <param name="param"></param>
        protected void PreviousClipMarkerCommandExecute(object param)
        {
            // Turns each marker position into timeline time (StartTime + Position) and keeps valid
            // markers strictly before the current time, in ascending order; the last one is the
            // nearest. Example: StartTime 1000, positions 100, 400 and 900, current time 1450
            // gives 1100, 1400 and 1900, keeps 1100 and 1400, and jumps to 1400.
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long time = timeline.CurrentTime;
                IEnumerable<long> markerTimes = from marker in
                                                (from marker in ClipMarkers
                                                 select new { marker = marker, timelineTime = StartTime + marker.Position })
                                                where marker.marker.IsValid && marker.timelineTime < time
                                                orderby marker.timelineTime
                                                select marker.timelineTime; ;
                if (markerTimes.Count() > 0)
                {
                    timeline.CurrentTime = markerTimes.Last<long>();
                }
            }
        }
        /// <summary>
        /// to confirm the item contains a clip marker before the current time
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        protected bool CanPreviousClipMarkerCommandExecute(object param)
        {
            // Uses the same filter as the execute method, so the command is enabled exactly when a
            // jump would happen.
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long time = timeline.CurrentTime;

                IEnumerable<long> markerTimes = from marker in
                                                (from marker in ClipMarkers
                                                 select new { marker = marker, timelineTime = StartTime + marker.Position })
                                                where marker.marker.IsValid && marker.timelineTime < time
                                                orderby marker.timelineTime
                                                select marker.timelineTime;
                if (markerTimes.Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the time ruler indicator to the next clip marker.
        /// </summary>
        /// <param name="param"></param>
        protected void NextClipMarkerCommandExecute(object param)
        {
            // Same conversion, but keeps markers strictly after the current time and takes the
            // first. In the earlier example it jumps from 1450 to 1900. A marker exactly at the
            // current time is skipped in both directions, so repeated presses keep moving.
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long time = timeline.CurrentTime;
                IEnumerable<long> markerTimes = from marker in
                                                (from marker in ClipMarkers
                                                 select new { marker = marker, timelineTime = StartTime + marker.Position })
                                                where marker.marker.IsValid && marker.timelineTime > time
                                                orderby marker.timelineTime
                                                select marker.timelineTime;
                if (markerTimes.Count() > 0)
                {
                    timeline.CurrentTime = markerTimes.First<long>();
                }
            }
        }
        /// <summary>
        /// to confirm the item contains clip marker next the current time
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        protected bool CanNextClipMarkerCommandExecute(object param)
        {
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long time = timeline.CurrentTime;
                IEnumerable<long> markerTimes = from marker in
                                                (from marker in ClipMarkers
                                                 select new { marker = marker, timelineTime = StartTime + marker.Position })
                                                where marker.marker.IsValid && marker.timelineTime > time
                                                orderby marker.timelineTime
                                                select marker.timelineTime;
                if (markerTimes.Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes the clip marker at the current time.
        /// </summary>
        /// <param name="param"></param>
        protected void DeleteClipMarkerCommandExecute(object param)
        {
            // Needs an exact match between the marker's timeline time and the current time. If
            // several valid markers match, only the first in collection order is removed.
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long time = timeline.CurrentTime;
                IEnumerable<ClipMarkerViewModel> markers = from marker in
                                                           (from marker in ClipMarkers
                                                            select new { marker = marker, timelineTime = StartTime + marker.Position })
                                                           where marker.marker.IsValid && marker.timelineTime == time
                                                           select marker.marker;
                if (markers.Count() > 0)
                {
                    RemoveClipMarker(markers.First<ClipMarkerViewModel>().Model);
                }
            }
        }

        /// <summary>
        /// Uses the same exact-time filter as the delete, so the command is enabled only when there
        /// is a marker to remove.
        /// </summary>
        protected bool CanDeleteClipMarkerCommandExecute(object param)
        {
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long time = timeline.CurrentTime;
                IEnumerable<ClipMarkerViewModel> markers = from marker in
                                                              (from marker in ClipMarkers
                                                               select new { marker = marker, timelineTime = StartTime + marker.Position })
                                                           where marker.marker.IsValid && marker.timelineTime == time
                                                           select marker.marker;
                if (markers.Count() > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Deletes all clip markers of this item.
        /// </summary>
        /// <param name="param"></param>
        protected void DeleteAllClipMarkersCommandExecute(object param)
        {
            RemoveAllClipMarkers();
        }

        /// <summary>
        /// True when at least one marker is valid.
        /// </summary>
        protected bool CanDeleteAllClipMarkersCommandExecute(object param)
        {
            return (from marker in ClipMarkers where marker.IsValid == true select marker).Count<ClipMarkerViewModel>() > 0 ? true : false;
        }

        /// <summary>
        /// The marker is stored relative to the item's start: current time 1450 with StartTime 1000
        /// gives position 450. The context menu is closed afterwards even when the parameter was
        /// not a Brush and no marker was added.
        /// </summary>
        protected void SetClipMarkerCommandExecute(object param)
        {
            Brush brush = param as Brush;
            if (brush != null)
            {
                TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
                long time = timeline.CurrentTime;
                AddClipMarker(new Marker(ClipMarkerHelper.ConvertBrushToMarkerType(brush), time - this.StartTime));
            }
            if (_view != null && _view.ContextMenu != null)
            {
                if (_view.ContextMenu.IsOpen)
                {
                    _view.ContextMenu.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// The current time must lie strictly inside the item and no valid marker may already sit
        /// there. With StartTime 1000 and Duration 500, times 1001 through 1499 qualify.
        /// </summary>
        protected bool CanSetClipMarkerCommandExecute(object param)
        {
            TimelineViewModel timeline = this.FindParent<TimelineViewModel>();
            if (timeline != null)
            {
                long time = timeline.CurrentTime;
                if (time > this.StartTime && time < this.StartTime + this.Duration)
                {
                    IEnumerable<ClipMarkerViewModel> markers = from marker in
                                                                  (from marker in ClipMarkers
                                                                   select new { marker = marker, timelineTime = StartTime + marker.Position })
                                                               where marker.marker.IsValid && marker.timelineTime == time
                                                               select marker.marker;
                    if (markers.Count() == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Ignores a null marker and does nothing when the license marker limit is zero or below.
        /// The model's marker list raises CollectionChanged, and the handler below then adds the
        /// matching view model.
        /// </summary>
        public void AddClipMarker(Marker marker)
        {
            if (marker == null)
            {
                return;
            }
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.Marker, false, true) <= 0)
            {
                return;
            }
            History.Start("Create Clip Marker");
            _model.ClipMarkerManager.Add(marker);
            History.Commit();
        }

        /// <summary>
        /// Same guards as AddClipMarker. The matching view model is disposed and removed by the
        /// CollectionChanged handler, not here.
        /// </summary>
        public void RemoveClipMarker(Marker marker)
        {
            if (marker == null)
            {
                return;
            }
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.Marker, false, true) <= 0)
            {
                return;
            }
            History.Start("Create Clip Marker");
            _model.ClipMarkerManager.Remove(marker);
            History.Commit();
        }

        /// <summary>
        /// Subject to the same license limit. Whatever change notification the manager raises for
        /// this is mirrored by the handler below.
        /// </summary>
        public void RemoveAllClipMarkers()
        {
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.Marker, false, true) <= 0)
            {
                return;
            }
            History.Start("Create Clip Marker");
            _model.ClipMarkerManager.RemoveAll();
            History.Commit();
        }
        /// <summary>
        /// listening the  _model.ClipMarkerManager.ReadOnlyMarkers be changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void VisualItemViewModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Mirrors the model's marker list into ClipMarkers by index. Add inserts at
            // NewStartingIndex. Remove disposes and removes at OldStartingIndex when that index is
            // in range. Reset disposes and removes every view model. Any other action, such as
            // Replace or Move, throws InvalidOperationException.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count > 0)
                    {
                        // Only the first new item is mirrored, at the starting index the event
                        // reports.
                        Marker newMarker = e.NewItems[0] as Marker;
                        if (newMarker != null)
                        {
                            ClipMarkers.Insert(e.NewStartingIndex, new ClipMarkerViewModel(this, newMarker));
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // An index past the end of ClipMarkers is ignored rather than throwing.
                    if (e.OldItems.Count > 0 && e.OldStartingIndex < ClipMarkers.Count)
                    {
                        ClipMarkers[e.OldStartingIndex].Dispose();
                        ClipMarkers.RemoveAt(e.OldStartingIndex);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Walks backwards so that each RemoveAt leaves the indexes still to be visited
                    // unchanged.
                    for (int i = ClipMarkers.Count - 1; i >= 0; i--)
                    {
                        ClipMarkers[i].Dispose();
                        ClipMarkers.RemoveAt(i);
                    }
                    break;
                default:
                    throw new InvalidOperationException("VisualItemViewModel_CollectionChanged only support Add/Remove/Clear");
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// Registered on this type with UIPropertyMetadata and a default of false, so IsTrimming
        /// reads false until something sets it.
        /// </summary>
        public static readonly DependencyProperty IsTrimmingProperty =
            DependencyProperty.Register("IsTrimming", typeof(bool), typeof(VisualItemViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Same pattern for hover support: registered here with a default of false.
        /// </summary>
        public static readonly DependencyProperty IsSupportItemHoveringProperty =
            DependencyProperty.Register("IsSupportItemHovering", typeof(bool), typeof(VisualItemViewModel), new UIPropertyMetadata(false));

        #endregion
    }
    #endregion
}
