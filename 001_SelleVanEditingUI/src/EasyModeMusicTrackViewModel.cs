/*
 * Keeps one music track of the easy-mode timeline in step with its AudioTrack model and edits that
 * model for drag and drop, gap closing and fitting the music to the video track. OnLoaded builds
 * one EasyModeMusicItemViewModel per model item and then subscribes to the model's item
 * collection, so later model edits reach Children through TrackViewModel_CollectionChanged;
 * OnUnLoaded undoes both steps. A drag runs OnDragEnter, repeated OnDragOver calls, then OnDrop or
 * OnDragLeave, and these share the drag state kept in fields. GetMagnetPoints collects snap points
 * that QueryCanInsert uses to choose an insert time, which OnDrop passes to AddMusicItems,
 * ReplaceMusicItems or Insert. Drops, gap closing and fitting are each wrapped in a History unit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SelleVan.AssetsManager;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using Strings = SelleVan.NVResources.Strings;
using Track = SelleVan.Editing.Track;
using SelleVan.Editing.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Acts as its own drag-and-drop handler for the track view; because InsertPosition and
    /// IsInsertLineVisible are dependency properties read through GetValue and SetValue, the base
    /// type must derive from DependencyObject.
    /// </summary>
    public class EasyModeMusicTrackViewModel : EasyModeTrackViewModel, IDragDropHandler
    {
        #region priavte members

        /// <summary>
        /// Every edit goes through this model, and Children catch up through its collection events,
        /// so view-model code here changes the model and never edits Children directly, except in
        /// the mirroring handlers and OnLoaded/OnUnLoaded.
        /// </summary>
        readonly AudioTrack _model;
        /// <summary>
        /// Weak reference to the element named EasyModeTrackItems that OnLoaded finds; drag
        /// positions are measured against it, and OnDragOver returns at once when it is missing or
        /// has been collected.
        /// </summary>
        WeakReference _contentTrack;
        /// <summary>
        /// Set by OnDragEnter; false when the data holds neither DragAssets nor a music item view
        /// model, and OnDragOver then answers every move with DragDropEffects.None.
        /// </summary>
        bool _isValidDropObjects;
        EasyModeMusicItemViewModel _currentItem;
        /// <summary>
        /// Weak reference to the loaded view, so this view model does not keep the element alive;
        /// read through View.
        /// </summary>
        WeakReference _view;
        /// <summary>
        /// The other music track, from which OnDrop removes a moved item that is not among this
        /// track's children; it must be set before such a reorder can drop here.
        /// </summary>
        EasyModeMusicTrackViewModel _relativeTrack;
        /// <summary>
        /// Timeline time under the mouse when the context menu opened; DeleteAndCloseGap and
        /// IsCanDeleteAndCloseGap search from it for the next item.
        /// </summary>
        long _gapPosition;
        /// <summary>
        /// Mode of the current gesture: Dragging or CtrlDrop for asset drags, Reordering for a
        /// music item dragged from a track, and None after a leave or a drop.
        /// </summary>
        DragStatus _dragStatus = DragStatus.Dragging;
        bool _allowDrop = false;
        /// <summary>
        /// Set when QueryCanInsert chose to append at the end of the music track; OnDrop then
        /// inserts at Duration instead of the computed time.
        /// </summary>
        bool _bAppedToEnd = false;
        /// <summary>
        /// The music item being reordered; GetMagnetPoints and QueryCanInsert leave it out so it
        /// cannot snap to itself or block its own drop.
        /// </summary>
        EasyModeMusicItemViewModel _moveItem;
        Point _insertPoint;
        /// <summary>
        /// Candidate insert time and horizontal offset last accepted by QueryCanInsert, read by
        /// OnDrop.
        /// </summary>
        InsertStruct _insertStruct;
        /// <summary>
        /// Reset to false at the start of every collection change and set to true only after a
        /// Remove has been mirrored into Children.
        /// </summary>
        internal bool isItemRemoved;
        EasyModeTrackDraggingAdroner _draggingAdorner;
        /// <summary>
        /// Items shown by the dragging adorner during OnDragOver: the dragged assets for an asset
        /// drag, or a clone of the moved item for a reorder.
        /// </summary>
        List<VisualItem> dragItems;
        CompositeCommand _deleteGapCommand;
        CompositeCommand _fitAudioToSlideshowCommand;
        /// <summary>
        /// Snap targets as pairs of horizontal offset and timeline time, in the order
        /// GetMagnetPoints adds them; QueryCanInsert takes the first one within MAGNET_WIDTH of the
        /// pointer, so earlier entries win ties.
        /// </summary>
        IList<KeyValuePair<double, long>> _magnetPoints;
        /// <summary>
        /// Offset ranges, start to end, where the insert line may not rest; QueryCanInsert moves a
        /// position that falls inside one to the range's end.
        /// </summary>
        IList<KeyValuePair<double, double>> _unavailableRegions;
        /// <summary>
        /// Horizontal offset of the insert line in track coordinates, set by QueryCanInsert and
        /// also passed to the dragging adorner.
        /// </summary>
        public static readonly DependencyProperty InsertPositionProperty = DependencyProperty.Register("InsertPosition", typeof(double), typeof(EasyModeMusicTrackViewModel), new FrameworkPropertyMetadata((double)0));
        public static readonly DependencyProperty IsInsertLineVisibleProperty = DependencyProperty.Register("IsInsertLineVisible", typeof(bool), typeof(EasyModeMusicTrackViewModel), new FrameworkPropertyMetadata(false));

        #endregion

        #region constructor
        /// <summary>
        /// Only subscribes to the model's property changes here; child view models are built later
        /// in OnLoaded, and Dispose removes the subscription.
        /// </summary>
        public EasyModeMusicTrackViewModel(AudioTrack track, TreeViewItemViewModel parent) : base(parent)
        {
            _model = track;
            _model.PropertyChanged += Track_PropertyChanged;
        }
        #endregion

        #region public properities
        public long Duration
        {
            get
            {
                if (_model != null)
                {
                    return _model.Duration;
                }
                return 0;
            }
        }

        /// <summary>
        /// Music length minus video length, so it is negative when the music ends first: music of
        /// 40s and video of 55s give -15s. An EasyModeViewModel ancestor is needed.
        /// </summary>
        public long BeyondVideoSegmentDuration
        {
            get
            {
                return this.Duration - FindParent<EasyModeViewModel>().VideoTrack.Duration;
            }
        }

        public EasyModeMusicTrackViewModel RelativeTrack
        {
            get { return _relativeTrack; }
            set { _relativeTrack = value; }
        }
        /// <summary>
        /// Without a model the type falls back to Video.
        /// </summary>
        public TrackType Type
        {
            get
            {
                if (_model != null)
                {
                    return _model.Type;
                }
                return TrackType.Video;
            }
        }
        public string Name
        {
            get
            {
                if (_model != null)
                {
                    return _model.Name;
                }
                return null;
            }
            set
            {
                if (_model != null)
                {
                    _model.Name = value;
                }
            }
        }
        /// <summary>
        /// Null before OnLoaded has run or once the weakly held element has been collected.
        /// </summary>
        public FrameworkElement View
        {
            get
            {
                if (_view != null && _view.IsAlive)
                {
                    return _view.Target as FrameworkElement;
                }
                return null;
            }
        }
        /// <summary>
        /// True only when the current item wraps a SourceItem that carries at least one custom
        /// effect.
        /// </summary>
        public bool HasCustomEffect
        {
            get
            {
                return _currentItem != null
                    && _currentItem.DataModel is SourceItem
                    && (_currentItem.DataModel as SourceItem).ReadOnlyCustomEffects.Count > 0;
            }
        }
        /// <summary>
        /// True only for a current item that wraps an AudioItem and lasts more than one time unit.
        /// </summary>
        public bool IsAllowTrim
        {
            get
            {
                if (_currentItem != null && _currentItem.Duration > 1 && _currentItem.DataModel is AudioItem)
                {
                    return true;
                }
                return false;
            }
        }
        public AssetType SupportedItemAssetTypes
        {
            get
            {
                return _model.SupportedItemAssetTypes;
            }
        }
        /// <summary>
        /// Each read builds a new collection through ConstructMenu; the null entries sit between
        /// the paste, fit and gap groups.
        /// </summary>
        public ObservableCollection<MenuItemSource> MenuActions
        {
            get
            {
                return ConstructMenu();
            }
        }
        public AudioTrack DataModel
        {
            get
            {
                return _model;
            }
        }
        #endregion

        #region public dependency properities

        public double InsertPosition
        {
            get { return (double)GetValue(InsertPositionProperty); }
            set { SetValue(InsertPositionProperty, value); }
        }

        public bool IsInsertLineVisible
        {
            get { return (bool)GetValue(IsInsertLineVisibleProperty); }
            set { SetValue(IsInsertLineVisibleProperty, value); }
        }
        #endregion

        #region public commands

        /// <summary>
        /// Each read returns a new command; the view passes itself as the parameter, which OnLoaded
        /// needs as a FrameworkElement.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoaded);
            }
        }

        public ICommand UnLoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnLoaded);
            }
        }

        public ICommand IAudioPreTrimCommand
        {
            get
            {
                return new DelegateCommand<object>((param) => { TrimAudio(); });
            }
        }

        /// <summary>
        /// Built once and cached, so RaiseCanExecuteChanged in element_ContextMenuOpening reaches
        /// the same instance the menu is bound to; the inner command is registered under this
        /// instance's hash code.
        /// </summary>
        public ICommand IDeleteAndCloseGapCommand
        {
            get
            {
                if (_deleteGapCommand == null)
                {
                    _deleteGapCommand = new CompositeCommand();
                    _deleteGapCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(
                                param =>
                                {
                                    DeleteAndCloseGap();
                                },
                                param =>
                                {
                                    return IsCanDeleteAndCloseGap();
                                }));
                }
                return _deleteGapCommand;
            }
        }

        public ICommand IFitAudioToSlideshowCommand
        {
            get
            {
                if (_fitAudioToSlideshowCommand == null)
                {
                    _fitAudioToSlideshowCommand = new CompositeCommand();
                    _fitAudioToSlideshowCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(
                                param =>
                                {
                                    // Two analytics events are recorded before the fit itself
                                    // runs.
                                    GAnalyticsHelper.Instance.TrackEvent("Level 3", "Use music fit tools", "General", "Editing screen");
                                    GAnalyticsHelper.Instance.TrackEvent("Level 4", "Fit Music to Project", "Use music fit tools", "Editing screen");

                                    FitAudioToSlideshow();
                                },
                                param =>
                                {
                                    return IsCanFitAudioToSlideshow();
                                }));
                }
                return _fitAudioToSlideshowCommand;
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds both lists from the current playhead, video track, music track and narration
        /// track, and is called once per drag enter when the drop is allowed, so later changes
        /// during the same drag are not reflected.
        /// </summary>
        private void GetMagnetPoints()
        {
            _magnetPoints = new List<KeyValuePair<double, long>>();
            _unavailableRegions = new List<KeyValuePair<double, double>>();

            EasyModeViewModel currentEasyModeVM = EditingViewSolution.EditViewModel.CurrentEasyModel;
            // With no UI height both lists stay empty, so QueryCanInsert converts the raw pointer
            // offset with no snapping and no blocked ranges.
            if (currentEasyModeVM.EasyModeUIHeight <= 0)
            {
                return;
            }

            double margin = EasyModeConstant.GetMarginFromTime(currentEasyModeVM.CurrentTime, currentEasyModeVM.EasyModeUIHeight);
            // The playhead is added first, so when it lies within MAGNET_WIDTH of the pointer it
            // beats every other snap point.
            _magnetPoints.Add(new KeyValuePair<double, long>(margin, currentEasyModeVM.CurrentTime));

            long start = 0;
            double sumOffset = EasyModeConstant.TRANSITION_WIDTH + EasyModeConstant.EASYMODE_ITEM_MARGIN;
            _magnetPoints.Add(new KeyValuePair<double, long>(sumOffset, start));
            _unavailableRegions.Add(new KeyValuePair<double, double>(0, sumOffset));
            // Each video item adds its right edge and the far edge of the transition strip after
            // it, both at the same time. With strip width G and items 100 and 80 wide lasting 3s
            // and 2s, the points are (G, 0), (G+100, 3s), (2G+100, 3s), (2G+180, 5s), (3G+180,
            // 5s), and the blocked strips are [0, G], [G+100, 2G+100] and [2G+180, 3G+180].
            foreach (EasyModeVisualItemViewModel item in currentEasyModeVM.VideoTrack.Children)
            {
                // Empty video placeholders add neither width nor snap points.
                if (item is EasyModeEmptyVideoItemViewModel)
                {
                    continue;
                }
                start += item.Duration;
                sumOffset += EasyModeConstant.GetVideoItemUIWidth(item.Duration, currentEasyModeVM.EasyModeUIHeight);
                _magnetPoints.Add(new KeyValuePair<double, long>(sumOffset, start));
                _unavailableRegions.Add(new KeyValuePair<double, double>(sumOffset, sumOffset + EasyModeConstant.TRANSITION_WIDTH + EasyModeConstant.EASYMODE_ITEM_MARGIN));
                start = start;
                sumOffset += EasyModeConstant.TRANSITION_WIDTH + EasyModeConstant.EASYMODE_ITEM_MARGIN;
                _magnetPoints.Add(new KeyValuePair<double, long>(sumOffset, start));
            }

            // Other music items contribute their start, their end and each beat marker; the item
            // being reordered is skipped.
            foreach (EasyModeVisualItemViewModel item in currentEasyModeVM.MusicTrack.Children)
            {
                if (item != _moveItem)
                {
                    _magnetPoints.Add(new KeyValuePair<double, long>(EasyModeConstant.GetMarginFromTime(item.StartTime, currentEasyModeVM.EasyModeUIHeight), item.StartTime));
                    _magnetPoints.Add(new KeyValuePair<double, long>(EasyModeConstant.GetMarginFromTime(item.StartTime + item.Duration, currentEasyModeVM.EasyModeUIHeight), item.StartTime + item.Duration));
                    if ((item as EasyModeMusicItemViewModel).BeatMarkers != null)
                    {
                        double marginStart = EasyModeConstant.GetMarginFromTime(item.StartTime, currentEasyModeVM.EasyModeUIHeight);
                        double marginEnd = EasyModeConstant.GetMarginFromTime(item.StartTime + item.Duration, currentEasyModeVM.EasyModeUIHeight);
                        foreach (EasyModeBeatMarkerViewModel beatMarker in (item as EasyModeMusicItemViewModel).BeatMarkers)
                        {
                            // A marker position is a fraction of the item's length: an item
                            // starting at 10s lasting 8s with a marker at 0.25 snaps at 10s + 2s =
                            // 12s.
                            long time = item.StartTime + (long)(item.Duration * beatMarker.Position);
                            _magnetPoints.Add(new KeyValuePair<double, long>(EasyModeConstant.GetMarginFromTime(time, currentEasyModeVM.EasyModeUIHeight), time));
                        }
                    }
                }
            }

            // Narration items contribute only their starts and ends, not beat markers.
            foreach (EasyModeVisualItemViewModel item in currentEasyModeVM.NarrationTrack.Children)
            {
                if (item != _moveItem)
                {
                    _magnetPoints.Add(new KeyValuePair<double, long>(EasyModeConstant.GetMarginFromTime(item.StartTime, currentEasyModeVM.EasyModeUIHeight), item.StartTime));
                    _magnetPoints.Add(new KeyValuePair<double, long>(EasyModeConstant.GetMarginFromTime(item.StartTime + item.Duration, currentEasyModeVM.EasyModeUIHeight), item.StartTime + item.Duration));
                }
            }
        }

        #region Drag/Drop

        /// <summary>
        /// Sets _allowDrop, _dragStatus and, for reorders, _moveItem from the data object; it runs
        /// on drag enter, on every drag over and again on drop. On the asset path it only sets
        /// _allowDrop to true, so the value from an earlier call stays when nothing matches;
        /// OnDragEnter clears it before the first call.
        /// </summary>
        private void UpdateAllowDropStatus(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(DragAssets)))
            {
                List<DraggingItem> dragItems = TimelineHelper.GetDraggingItemFromDataObject(e.Data, false);
                if (dragItems != null && dragItems.Count > 0)
                {
                    // Multi-item Ctrl drags are refused here without touching _dragStatus.
                    var isCtrlKey = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
                    if (dragItems.Count > 1 && isCtrlKey)
                    {
                        // Disable the ctrl drop feature when multi items was dragged.
                        _allowDrop = false;
                        return;
                    }
                    // Query whether supported dragging data.
                    if ((this.SupportedItemAssetTypes & dragItems[0].Type) > 0)
                    {
                        _allowDrop = true;
                    }
                    else
                    {
                        // Walks from the end so RemoveAt keeps the lower indexes valid. Audio and
                        // master items allow the drop; any other item is removed from this local
                        // list, and if it has inner audio the drop is allowed and the walk stops.
                        // For [audio, image, video with sound] the video is removed, allows the
                        // drop and ends the walk.
                        for (int i = dragItems.Count - 1; i >= 0; i--)
                        {
                            if (dragItems[i].Type == AssetType.Audio || dragItems[i].Type == AssetType.MasterItem)
                            {
                                _allowDrop = true;
                            }
                            else
                            {
                                var tmpItem = dragItems[i];
                                dragItems.RemoveAt(i);
                                if (tmpItem.HasInnerAudio)
                                {
                                    _allowDrop = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Ctrl held now makes the asset drag a CtrlDrop, which QueryCanInsert lets
                    // land on an occupied point and OnDrop treats as a replace if Ctrl is still
                    // held at drop time.
                    _dragStatus = DragStatus.Dragging;
                    if (isCtrlKey)
                    {
                        _dragStatus = DragStatus.CtrlDrop;
                    }
                }
            }
            else if (e.Data.GetDataPresent(typeof(EasyModeMusicItemViewModel)))
            {
                // A music item dragged from a track is always allowed and handled as a reorder;
                // the moved item is kept for the drop.
                _allowDrop = true;
                _dragStatus = DragStatus.Reordering;
                _moveItem = e.Data.GetData(typeof(EasyModeMusicItemViewModel)) as EasyModeMusicItemViewModel;
            }
        }

        /// <summary>
        /// Clears the insert line, the adorner and the time-code tip like OnDragLeave, but keeps
        /// _dragStatus, _allowDrop and _moveItem.
        /// </summary>
        public void OnCancelDragLeave(DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            IsInsertLineVisible = false;
            UpdateDraggingAdorner(null, 0);

            if (_dragStatus != DragStatus.None)
            {
                if (_allowDrop)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.Link;
                }
                EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(SelleVan.Editing.InfoFieldAction.Clear, new TipMessage(SelleVan.Editing.InfoFieldType.TimeCode, null)));
            }
        }

        /// <summary>
        /// Starts one drag over this track: resets the per-drag flags, decides the mode, collects
        /// snap points and prepares the adorner items, or hides the insert line when the drop is
        /// refused.
        /// </summary>
        public void OnDragEnter(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            if (!e.Data.GetDataPresent(typeof(DragAssets)) &&
                !e.Data.GetDataPresent(typeof(EasyModeMusicItemViewModel)))
            {
                _isValidDropObjects = false;
                return;
            }

            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(SelleVan.Editing.InfoFieldAction.AddRows, new TipMessage(SelleVan.Editing.InfoFieldType.TimeCode, EditViewModel.DragAssetsTip)));

            _isValidDropObjects = true;
            _allowDrop = false;
            _bAppedToEnd = false;
            dragItems = null;
            UpdateAllowDropStatus(e);
            if (_dragStatus != DragStatus.None)
            {
                if (_allowDrop)
                {
                    e.Effects = DragDropEffects.Copy;
                    // Snap points are collected once here, so they reflect the playhead and items
                    // as they are when the drag enters.
                    GetMagnetPoints();

                    if (_dragStatus == DragStatus.Dragging)
                    {
                        dragItems = TimelineHelper.GetVisualItemFromDataObject(e.Data);
                    }
                    else if (_dragStatus == DragStatus.Reordering)
                    {
                        // The clone with StartTime 0 serves only the adorner preview; the real
                        // item stays in its track until OnDrop moves it.
                        var copy = _moveItem.DataModel.Clone() as VisualItem;
                        copy.StartTime = 0;
                        this.dragItems = new List<VisualItem>() { copy };
                    }
                }
                else
                {
                    IsInsertLineVisible = false;
                    UpdateDraggingAdorner(null, 0);
                    e.Effects = DragDropEffects.Link;
                }

                EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(SelleVan.Editing.InfoFieldAction.AddRows, new TipMessage(SelleVan.Editing.InfoFieldType.TimeCode, EditViewModel.DragAssetsTip)));
            }
        }

        /// <summary>
        /// Ends the drag over this track and resets all shared drag state; a refused drop reports
        /// Link, while None is used only for invalid data in OnDragOver.
        /// </summary>
        public void OnDragLeave(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            IsInsertLineVisible = false;
            UpdateDraggingAdorner(null, 0);

            if (_dragStatus != DragStatus.None)
            {
                if (_allowDrop)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.Link;
                }
                EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(SelleVan.Editing.InfoFieldAction.Clear, new TipMessage(SelleVan.Editing.InfoFieldType.TimeCode, null)));
            }
            _dragStatus = DragStatus.None;

            _allowDrop = false;
            _moveItem = null;
            _bAppedToEnd = false;
        }

        /// <summary>
        /// Called repeatedly while the pointer moves: UpdateAllowDropStatus must run before
        /// QueryCanInsert because QueryCanInsert reads _dragStatus and _moveItem, and its result
        /// replaces _allowDrop for this move.
        /// </summary>
        public void OnDragOver(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }
            if (_contentTrack == null || !_contentTrack.IsAlive)
            {
                return;
            }
            if (!_isValidDropObjects)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            UpdateAllowDropStatus(e);
            if (_dragStatus != DragStatus.None && _allowDrop)
            {
                _insertPoint = e.GetPosition(_contentTrack.Target as FrameworkElement);
                // Shift or Alt lets QueryCanInsert accept a point that lies on an existing music
                // item.
                var isKeyPress = ((e.KeyStates & DragDropKeyStates.ShiftKey) != 0) || ((e.KeyStates & DragDropKeyStates.AltKey) != 0);
                _allowDrop = QueryCanInsert(isKeyPress);
            }
            if (_allowDrop)
            {
                e.Effects = DragDropEffects.Copy;
                UpdateDraggingAdorner(dragItems, InsertPosition);
            }
            else
            {
                IsInsertLineVisible = false;
                UpdateDraggingAdorner(null, 0);
                e.Effects = DragDropEffects.Link;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Recomputes permission and insert time from the drop position, applies the change inside
        /// one History unit, then resets the shared drag state whether or not anything was
        /// inserted.
        /// </summary>
        public void OnDrop(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            UpdateAllowDropStatus(e);
            if (_dragStatus != DragStatus.None && _allowDrop && _contentTrack != null && _contentTrack.IsAlive)
            {
                _insertPoint = e.GetPosition(_contentTrack.Target as FrameworkElement);
                var isKeyPress = ((e.KeyStates & DragDropKeyStates.ShiftKey) != 0) || ((e.KeyStates & DragDropKeyStates.AltKey) != 0);
                _allowDrop = QueryCanInsert(isKeyPress);
            }
            if (_allowDrop)
            {
                var items = TimelineHelper.GetVisualItemFromDataObject(e.Data);
                var editor = EditingViewSolution.EditViewModel.CurrentEasyModel;
                TrackOperateMode mode = TrackOperateMode.Default;
                // Checked in order, so Shift wins over Alt and Alt over Ctrl: Shift plus Ctrl
                // gives Insert mode.
                if ((e.KeyStates & DragDropKeyStates.ShiftKey) != 0)
                {
                    // Using the insert mode to insert.
                    mode = TrackOperateMode.Insert;
                }
                else if ((e.KeyStates & DragDropKeyStates.AltKey) != 0)
                {
                    // Using the magnet mode to insert.
                    mode = TrackOperateMode.Magnet;
                }
                else if ((e.KeyStates & DragDropKeyStates.ControlKey) != 0)
                {
                    // Using the Replace Mode to insert.
                    mode = TrackOperateMode.Replace;
                }

                History.Start("UndoUnit_InsertStoryboardItem", EditingViewSolution.OnTimelineChanged);
                if (_dragStatus == DragStatus.Reordering)
                {
                    // An item found among this track's children is removed and reinserted here;
                    // otherwise it is taken from _relativeTrack and inserted here.
                    if (this.Children.IndexOf(_moveItem) != -1)
                    {
                        this.Remove(_moveItem.DataModel);
                        this.Insert(_moveItem.DataModel, _insertStruct.Time, mode);
                    }
                    else
                    {
                        _relativeTrack.Remove(_moveItem.DataModel);
                        this.Insert(_moveItem.DataModel, _insertStruct.Time, mode);
                    }
                }
                else
                {
                    // Clears the easy-mode selection first; the items added below are marked
                    // selected, and the collection-change handler registers them as selectors.
                    EditingViewSolution.EditViewModel.CurrentEasyModel.ClearAllSelectors();

                    if (mode == TrackOperateMode.Replace && _dragStatus == DragStatus.CtrlDrop)
                    {
                        // The first argument is Duration when appending, while the raw insert time
                        // is passed as the second, which AddMusicItems uses for the room left
                        // before a movie-theme end.
                        ReplaceMusicItems(items, _bAppedToEnd ? this.Duration : _insertStruct.Time, _insertStruct.Time, mode);
                    }
                    else
                    {
                        AddMusicItems(items, _bAppedToEnd ? this.Duration : _insertStruct.Time, _insertStruct.Time, mode);
                    }
                    EditingViewSolution.EditViewModel.CurrentEasyModel.EasyModeEventHelper.FocusEasyMode();
                }
                History.Commit();
            }

            IsInsertLineVisible = false;
            UpdateDraggingAdorner(null, 0);
            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(SelleVan.Editing.InfoFieldAction.Clear, new TipMessage(SelleVan.Editing.InfoFieldType.TimeCode, null)));
            _dragStatus = DragStatus.None;

            _allowDrop = false;
            _moveItem = null;
            _bAppedToEnd = false;
            // Posted at ContextIdle, so it runs after the dispatcher has handled the work queued
            // at higher priority.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                LicenseHelper.ResetAdvertiseSession();
            }));
        }

        /// <summary>
        /// Replaces the audio item under insertPoint with the first dropped item only; a dropped
        /// video with an audio stream is first turned into an AudioItem on the same asset.
        /// </summary>
        public void ReplaceMusicItems(List<VisualItem> addItems, long insertPoint, long insertPointDuration, TrackOperateMode mode)
        {
            var toDuration = EditingViewSolution.EditViewModel.CurrentEasyModel.Duration;

            if (addItems != null)
            {
                foreach (var item in addItems)
                {
                    item.IsSelected = true;
                }
            }
            if (addItems.Count > 0)
            {
                var info = addItems[0] as AudioItem;
                // The new AudioItem reuses the video item's asset, start time and left and right
                // offsets at the project frame rate.
                if (info == null && addItems[0] is VideoItem && addItems[0].AssetID.MediaAsset.HasAudioStream)
                {
                    var source = addItems[0];
                    info = new AudioItem(
                        source.AssetID,
                        source.StartTime,
                        EditingViewSolution.Current.Setting.FrameRate.DoubleValue,
                        source.LeftOffset,
                        source.RightOffset) { IsSelected = true };
                }
                AudioItem toReplace = null;
                // Covering means start <= point < end, so an item from 5s to 9s covers 5s but not
                // 9s; if several match, the last child scanned wins.
                foreach (EasyModeMusicItemViewModel item in this.Children)
                {
                    if (item.StartTime <= insertPoint && item.StartTime + item.Duration > insertPoint
                        && item.DataModel is AudioItem)
                    {
                        toReplace = item.DataModel as AudioItem;
                    }
                }
                this._model.Replace(toReplace, info, false, false);
            }
        }

        /// <summary>
        /// Marks the items selected, converts them to audio where the track cannot take their type,
        /// trims them to fit before a movie-theme end, inserts them through InsertItems, and may
        /// stretch a single seamless item.
        /// </summary>
        public void AddMusicItems(List<VisualItem> addItems, long insertPoint, long insertPointDuration, TrackOperateMode mode)
        {
            var toDuration = EditingViewSolution.EditViewModel.CurrentEasyModel.Duration;

            if (addItems != null)
            {
                foreach (var item in addItems)
                {
                    item.IsSelected = true;
                }
            }
            if (addItems.Count > 0)
            {
                // Conversion happens only when the first item's asset type is not supported;
                // otherwise the list is passed on as it is.
                if ((this.SupportedItemAssetTypes&addItems[0].AssetType) <= 0)
                {
                    // Walks from the end so RemoveAt followed by Insert at the same index keeps
                    // the order: [video with sound, photo, audio] becomes [audio from the video,
                    // audio].
                    for (int i = addItems.Count - 1; i >= 0; i--)
                    {
                        if (!(addItems[i] is AudioItem))
                        {
                            var removeItem = addItems[i];
                            addItems.RemoveAt(i);
                            if (removeItem is VideoItem)
                            {
                               if (removeItem.AssetID.MediaAsset.HasAudioStream)
                                {
                                    var newItem = new AudioItem(
                                        removeItem.AssetID,
                                        removeItem.StartTime,
                                        EditingViewSolution.Current.Setting.FrameRate.DoubleValue,
                                        removeItem.LeftOffset,
                                        removeItem.RightOffset) { IsSelected = true };

                                    addItems.Insert(i, newItem);
                                }
                            }
                        }
                    }
                }

                //Handle the audio item for when insert the audio to the moviedirector item's position
                var lastVideoItem = EditingViewSolution.EditViewModel.CurrentEasyModel.VideoTrack.Children.LastOrDefault() as EasyModeVideoItemViewModel;
                // With a movie-theme last video item, the items may fill only the room from
                // insertPointDuration to the video end. With 60s of video, an insert at 50s and
                // items of 6s, 8s and 5s, len reaches 14s on the second item, which is trimmed by
                // 10 - 14 = -4s to 4s, and the third is dropped.
                if (lastVideoItem != null && lastVideoItem.IsMovieTheme)
                {
                    var toInsertEnd = EditingViewSolution.EditViewModel.CurrentEasyModel.VideoTrack.Duration - insertPointDuration;
                    long len = 0;
                    for (int i = 0; i < addItems.Count; i++)
                    {
                        var tmp = addItems[i];
                        len += tmp.Duration;
                        if(len >= toInsertEnd)
                        {
                            if((toInsertEnd - len) < 0)
                            { tmp.Trim(false, toInsertEnd - len); }
                            if (i + 1 >= addItems.Count)
                            {
                                break;
                            }
                            else
                            {
                                addItems.RemoveRange(i + 1, addItems.Count - i - 1);
                                break;
                            }
                        }
                    }
                }

                InsertItems(addItems, insertPoint, mode);

                // A single seamless audio item dropped in Default mode is stretched or shortened
                // to end at the project end, or at the next item's start when one follows.
                if (addItems.Count == 1 && addItems[0] is AudioItem && (addItems[0] as AudioItem).IsSeamless && mode == TrackOperateMode.Default)
                {
                    var item = addItems[0];
                    // toDuration was read before the insert. Example: project 30s, item at 10s
                    // lasting 5s, no next item: offset is 15s and the item is trimmed to end at
                    // 30s; with a next item at 18s the offset becomes 3s instead.
                    var offset = toDuration - item.StartTime - item.Duration;
                    if (item.StartTime < toDuration && offset != 0)
                    {
                        int index = DataModel.ReadOnlyItems.IndexOf(item);
                        if (index < DataModel.ReadOnlyItems.Count - 1)
                        {
                            offset = DataModel.ReadOnlyItems[index + 1].StartTime - item.StartTime - item.Duration;
                        }
                        item.Trim(false, offset);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the pointer position into an insert time and offset, shows the insert line, and
        /// returns whether a drop is allowed there. Order: snap, push out of blocked strips,
        /// convert to time, check against the video end, then refuse an occupied point unless
        /// Ctrl-dropping or Shift or Alt is held.
        /// </summary>
        private bool QueryCanInsert(bool isKeyPress)
        {
            double offset = _insertPoint.X;
            long time = -1;
            if (_magnetPoints != null)
            {
                foreach (var item in _magnetPoints)
                {
                    // The first point within MAGNET_WIDTH wins, not the closest one.
                    if (System.Math.Abs(item.Key - offset) <= EasyModeConstant.MAGNET_WIDTH)
                    {
                        offset = item.Key;
                        time = item.Value;
                        break;
                    }
                }
            }
            if (_unavailableRegions != null)
            {
                foreach (var region in _unavailableRegions)
                {
                    // All regions are checked, so a position pushed to one region's end can be
                    // pushed again by a later region that contains that end.
                    if (offset >= region.Key && offset <= region.Value)
                    {
                        offset = region.Value;
                    }
                }
            }

            var parent = EditingViewSolution.EditViewModel.CurrentEasyModel;
            long inTime = 0;
            // A negative time means nothing snapped, so the time comes from the adjusted offset; a
            // snapped point keeps its own time even if a blocked strip moved the offset.
            if (time < 0)
            {
                inTime = EasyModeConstant.GetMusicTimeByMargin(offset, parent.EasyModeUIHeight);
            }
            else
            {
                inTime = time;
            }

            EasyModeEmptyVideoItemViewModel emptyVideoItem = parent.VideoTrack.GetEmptyVideoItem();
            EasyModeVisualItemViewModel lastVisualItem = parent.VideoTrack.Children[parent.VideoTrack.Children.Count - 1] as EasyModeVisualItemViewModel;
            // When the video track ends with an empty placeholder, a point past both the
            // placeholder's end and the music end appends at the music end for Dragging and
            // Reordering and is refused for CtrlDrop.
            if (lastVisualItem is EasyModeEmptyVideoItemViewModel)
            {
                if (inTime > emptyVideoItem.StartTime + emptyVideoItem.Duration
                    && inTime > this.Duration)
                {
                    if (_dragStatus == DragStatus.Dragging || _dragStatus == DragStatus.Reordering)
                    {
                        _bAppedToEnd = true;
                        _insertStruct.Time = this.Duration;
                        _insertStruct.Offset = InsertPosition = EasyModeConstant.GetMarginFromTime(this.Duration, parent.EasyModeUIHeight);
                        if (!IsInsertLineVisible)
                        {
                            IsInsertLineVisible = true;
                        }
                        return true;
                    }
                    else
                    {
                        _bAppedToEnd = false;
                        return false;
                    }
                }
                else
                {
                    _bAppedToEnd = false;
                }
            }
            else if ((inTime > emptyVideoItem.StartTime
                && inTime < lastVisualItem.StartTime)
                || inTime >= lastVisualItem.StartTime + lastVisualItem.Duration)
            {
                return false;
            }

            // Any music item other than the moved one whose half-open span start <= time < end
            // contains the point makes the point occupied.
            var parentAVItem = this.Children.FirstOrDefault(aItem => aItem != _moveItem
              && (aItem as EasyModeMusicItemViewModel).StartTime <= inTime
              && (aItem as EasyModeMusicItemViewModel).StartTime + (aItem as EasyModeMusicItemViewModel).Duration > inTime);

            InsertPosition = offset;
            _insertStruct.Time = inTime;
            _insertStruct.Offset = InsertPosition;

            if (!IsInsertLineVisible)
            {
                IsInsertLineVisible = true;
            }

            // The insert line stays visible on refusal here; OnDragOver and OnDrop hide it when
            // false is returned.
            if (_dragStatus != DragStatus.CtrlDrop && parentAVItem != null && !isKeyPress)
            {
                return false;
            }

            return true;
        }

       private List<VisualItem> GetAvailableItems(List<VisualItem> items, long availableTime, long minimizedTime)
        {
            var availableItems = new List<VisualItem>();
            var available = availableTime;
            var minimized = minimizedTime;
            foreach (var item in items)
            {
                if (available < minimized)
                {
                    break;
                }
                if (item.Duration < minimized)
                {
                    available -= minimized;
                }
                else
                {
                    available -= item.Duration;
                }
                availableItems.Add(item);
            }
            return availableItems;
        }

        #endregion

        #region private methods

        ObservableCollection<MenuItemSource> ConstructMenu()
        {
            return new ObservableCollection<MenuItemSource>
            {
                new MenuItemSource(Strings.EditingUIClipMenuPaste, EasyModeCommands.PasteItemsCommand),
                null,
                new MenuItemSource(Strings.EditingUIStoryboardMenuItemFitSlideshowToAudio, this.FindParent<EasyModeViewModel>().VideoTrack.IFitSlideshowToAudioCommand),
                new MenuItemSource(Strings.EditingUIStoryboardMenuItemFitAudioToSlideshow, this.IFitAudioToSlideshowCommand),
                null,
                new MenuItemSource(Strings.EditingUIClipMenuDeleteAndCloseGap, this.IDeleteAndCloseGapCommand),
            };
        }

        /// <summary>
        /// Enabled only when both tracks have length and the music either differs in length from
        /// the video or has gaps.
        /// </summary>
        private bool IsCanFitAudioToSlideshow()
        {
            var easyModeViewModel = this.FindParent<EasyModeViewModel>();

            if (easyModeViewModel.VideoTrack.Duration == 0
                || easyModeViewModel.MusicTrack.Duration == 0)
            {
                return false;
            }

            if (easyModeViewModel.VideoTrack.Duration == easyModeViewModel.MusicTrack.Duration
                && HasGap(easyModeViewModel.MusicTrack) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A gap is a first item not starting at 0 or any pair of neighbours where one does not end
        /// exactly where the next starts: items 0–5s and 6s–9s give true. Children are assumed to
        /// be in start order.
        /// </summary>
        private bool HasGap(EasyModeMusicTrackViewModel track)
        {
            if (track.Children.Count <= 0)
            {
                return false;
            }

            if ((track.Children[0] as EasyModeMusicItemViewModel).StartTime != 0)
            {
                return true;
            }

            for (int i = 0; i < track.Children.Count - 1; i++)
            {
                var currentItem = track.Children[i] as EasyModeMusicItemViewModel;
                var nextItem = track.Children[i + 1] as EasyModeMusicItemViewModel;
                if (currentItem != null && nextItem != null
                    && (currentItem.StartTime + currentItem.Duration != nextItem.StartTime))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Wraps the whole fit in one History unit; an empty music track records an empty unit.
        /// </summary>
        private void FitAudioToSlideshow()
        {
            var easyModeViewModel = this.FindParent<EasyModeViewModel>();
            EditingViewSolution.Current.History.Start("Fit audio to slideshow", EditingViewSolution.OnTimelineChanged);
            if (easyModeViewModel.MusicTrack.Duration > 0)
            {
                FitAudioTrackToSlideshow(easyModeViewModel.MusicTrack);
            }
            EditingViewSolution.Current.History.Commit();
        }

        /// <summary>
        /// Removes all fades, packs items end to end from 0 in Children order, then stretches or
        /// cuts the track to the video length and adds new fades. Children follow the model through
        /// the collection-change handler, which is why Children are read again after the model
        /// edits.
        /// </summary>
        private void FitAudioTrackToSlideshow(EasyModeMusicTrackViewModel track)
        {
            if (track != null)
            {
                var easyModeViewModel = this.FindParent<EasyModeViewModel>();
                foreach (var item in track.Children)
                {
                    var musicItem = item as EasyModeMusicItemViewModel;
                    musicItem.RemoveTransition(musicItem.FadeInTransition);
                    musicItem.RemoveTransition(musicItem.FadeOutTransition);
                }

                long start = 0;
                foreach (var item in track.Children)
                {
                    var musicItem = item as EasyModeMusicItemViewModel;
                    musicItem.StartTime = start;
                    start += musicItem.Duration;
                }
                // A single seamless item is trimmed by the length difference so it ends at the
                // video end.
                if (track.Children.Count == 1 && (track.Children[0] as EasyModeMusicItemViewModel).IsSeamless)
                {
                    var seamlessItem = track.Children[0] as EasyModeMusicItemViewModel;
                    seamlessItem.DataModel.Trim(false, easyModeViewModel.VideoTrack.Duration - seamlessItem.Duration);
                }
                else
                {
                    int index = 0;
                    // Appends clones of the items from index 0 upward until the music is at least
                    // as long as the video; the list grows as clones are added, so index stays
                    // valid. With 50s of video and items of 20s and 15s, one clone of the first
                    // item is added, giving 55s.
                    while (track.Duration < easyModeViewModel.VideoTrack.Duration)
                    {
                        var newItem = track._model.ReadOnlyItems[index].Clone() as VisualItem;
                        newItem.StartTime = track.Duration;
                        track._model.Insert(newItem, TrackOperateMode.Default);
                        ++index;
                    }

                    // Cuts the last item at the video end and removes its last part until the
                    // lengths match; in the example above the 5s past 50s is removed.
                    while (track.Duration > easyModeViewModel.VideoTrack.Duration)
                    {
                        track._model.Cut(track._model.ReadOnlyItems.Last(), easyModeViewModel.VideoTrack.Duration);
                        track._model.Remove(track._model.ReadOnlyItems.Last(), TrackOperateMode.Default);
                    }
                }

                // The first item gets a fade-in, items after it get a cross-fade as their fade-in,
                // and the last item also gets a fade-out, including when it is the only item.
                for (int i = 0; i < track.Children.Count; i++)
                {
                    var musicItem = track.Children[i] as EasyModeMusicItemViewModel;
                    if (i == 0)
                    {
                        var fadeIn = TimelineHelper.CreateFadeInTransition(easyModeViewModel.FrameRate);
                        musicItem.AddTransition(fadeIn, TransitionType.FadeIn);

                        if (i == track.Children.Count - 1)
                        {
                            var fadeOut = TimelineHelper.CreateFadeOutTransition(easyModeViewModel.FrameRate);
                            musicItem.AddTransition(fadeOut, TransitionType.FadeOut);
                        }
                    }
                    else if (i != track.Children.Count - 1)
                    {
                        var crossFade = TimelineHelper.CreateCrossFadeTransition(easyModeViewModel.FrameRate);
                        musicItem.AddTransition(crossFade, TransitionType.FadeIn);
                    }
                    else
                    {
                        var crossFade = TimelineHelper.CreateCrossFadeTransition(easyModeViewModel.FrameRate);
                        musicItem.AddTransition(crossFade, TransitionType.FadeIn);

                        var fadeOut = TimelineHelper.CreateFadeOutTransition(easyModeViewModel.FrameRate);
                        musicItem.AddTransition(fadeOut, TransitionType.FadeOut);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the gap before the first item starting at or after _gapPosition by shifting from
        /// the previous item's end, or from 0 with no previous item. Example: previous item ends at
        /// 8s and the next starts at 12s, so Shift(8s, -4s) moves later items 4s earlier.
        /// </summary>
        private void DeleteAndCloseGap()
        {
            long previousEnd = 0;
            long nextStart = long.MaxValue;

            foreach (EasyModeMusicItemViewModel item in this.Children)
            {
                if (item.StartTime >= _gapPosition)
                {
                    if (item.PreviousItem != null)
                    {
                        previousEnd = item.PreviousItem.StartTime + item.PreviousItem.Duration;
                    }
                    nextStart = item.StartTime;

                    break;
                }
            }

            if (nextStart != long.MaxValue)
            {
                History.Start("MusicTrackDeleteGap", EditingViewSolution.OnTimelineChanged);
                _model.Shift(previousEnd, previousEnd - nextStart);
                History.Commit();
            }
        }

        /// <summary>
        /// Runs the same search as DeleteAndCloseGap and is enabled whenever some item starts at or
        /// after _gapPosition.
        /// </summary>
        private bool IsCanDeleteAndCloseGap()
        {
            long previousEnd = 0;
            long nextStart = long.MaxValue;

            foreach (EasyModeMusicItemViewModel item in this.Children)
            {
                if (item.StartTime >= _gapPosition)
                {
                    if (item.PreviousItem != null)
                    {
                        previousEnd = item.PreviousItem.StartTime + item.PreviousItem.Duration;
                    }
                    nextStart = item.StartTime;

                    break;
                }
            }

            return nextStart != long.MaxValue;
        }
        #endregion

        #region transition

        /// <summary>
        /// Only audio transitions are passed to the model; a non-audio request does nothing.
        /// </summary>
        public override void ApplyTransition(bool isAudio, ApplyTransitionType type, TransitionItem item)
        {
            if (_model != null)
            {
                if (isAudio)
                {
                    _model.ApplyTransition(type, item);
                }
                else
                {
                    return;
                }
            }
        }
        #endregion

        #region private methods
        protected override void ApplyAllEffect(VisualItem appliedItem)
        {
            if (_model != null)
            {
                _model.ApplyAllEffect(appliedItem);
            }
        }

        /// <summary>
        /// When the video track ends with a movie-theme item, music past the video end is removed
        /// or trimmed. Walking from the last child, movie-theme items are skipped, items starting
        /// after the end are removed, and an item crossing it is trimmed: one from 35s to 50s with
        /// 40s of video is trimmed by -10s. The first non-theme item ending within the video stops
        /// the walk.
        /// </summary>
        internal void UpdateTrack()
        {
            var videoTrack = EditingViewSolution.EditViewModel.CurrentEasyModel.VideoTrack;
            if ((videoTrack.Children[videoTrack.Children.Count - 1] as EasyModeVisualItemViewModel).IsMovieTheme)
            {
                var duration = videoTrack.Duration;
                for (int i = this.Children.Count - 1; i >= 0; i--)
                {
                    var item = this.Children[i] as EasyModeVisualItemViewModel;
                    if (!item.IsMovieTheme)
                    {
                        if (item.StartTime > duration)
                        {
                            this.Remove(item.DataModel);
                        }
                        else
                        {
                            var itemEnd = item.StartTime + item.Duration;
                            if (itemEnd <= duration)
                            {
                                break;
                            }
                            item.DataModel.Trim(false, duration - itemEnd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-raises every model property change under the same name, so bindings to Duration, Name
        /// and Type update.
        /// </summary>
        private void Track_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName);
        }
        /// <summary>
        /// Creates the dragging adorner on EasyModeTrackGrid, builds children from the model's
        /// current items, registers selected ones, and only then subscribes to item changes, so
        /// later changes arrive as events; it also keeps the content panel for drag positions and
        /// hooks the context menu.
        /// </summary>
        private void OnLoaded(object sender)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                var gridElm = element.FindChildByName("EasyModeTrackGrid") as FrameworkElement;
                _draggingAdorner = new EasyModeTrackDraggingAdroner(gridElm);
                _view = new WeakReference(element);

                foreach (VisualItem item in _model.ReadOnlyItems)
                {
                    var viewModel = new EasyModeMusicItemViewModel(item, this);
                    Children.Add(viewModel);
                    var easyModel = EditingViewSolution.EditViewModel.CurrentEasyModel;
                    if (viewModel.IsSelected)
                    {
                        easyModel.AddSelector(viewModel);
                    }
                }
                _model.ReadOnlyItems.CollectionChanged += TrackViewModel_CollectionChanged;

                _contentTrack = new WeakReference(element.FindName("EasyModeTrackItems") as FrameworkElement);
                element.ContextMenuOpening += new ContextMenuEventHandler(element_ContextMenuOpening);
            }
        }

        /// <summary>
        /// Records the timeline time under the mouse before the menu shows, and refreshes the gap
        /// command so its enabled state matches that position.
        /// </summary>
        void element_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Point pt = Mouse.GetPosition(this.View);
            _gapPosition = EasyModeConstant.GetMusicTimeByMargin(pt.X, this.FindParent<EasyModeViewModel>().EasyModeUIHeight);

            (IDeleteAndCloseGapCommand as CompositeCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Undoes OnLoaded: detaches the adorner, unsubscribes from the model's items, disposes and
        /// removes the children from last to first, and unhooks the menu handler; removing a newly
        /// built delegate works because delegates compare by target and method.
        /// </summary>
        private void OnUnLoaded(object sender)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                if (_draggingAdorner != null)
                {
                    _draggingAdorner.Detach();
                    _draggingAdorner = null;
                }

                _model.ReadOnlyItems.CollectionChanged -= TrackViewModel_CollectionChanged;
                for (int i = this.Children.Count - 1; i >= 0; i--)
                {
                    this.Children[i].Dispose();
                    this.Children.RemoveAt(i);
                }
                element.ContextMenuOpening -= new ContextMenuEventHandler(element_ContextMenuOpening);
            }
        }

        /// <summary>
        /// Does nothing when there is no current item.
        /// </summary>
        private void TrimAudio()
        {
            if (_currentItem != null)
            {
                _currentItem.AudioPreTrim();
            }
        }

        private void PopupWarning()
        {
            MessageBox.Show(
                new TextBlock
                {
                    TextWrapping = TextWrapping.WrapWithOverflow,
                    Text = Strings.GetString("EditingUI.InsufficientSpace"),
                }, null,
                MessageBoxButtons.OK, MessageBoxImage.Exclamation);
        }
        #endregion
        /// <summary>
        /// Walking from the last model item, only the first MovieDirector audio item found that
        /// starts at or after time is moved by offset.
        /// </summary>
        public void ShiftMovieItem(long time, long offset)
        {
            for (int i = this._model.ReadOnlyItems.Count - 1; i >= 0; i--)
            {
                var audioItem = this._model.ReadOnlyItems[i] as AudioItem;
                if (audioItem.StartTime >= time && audioItem.GroupType == ItemGroupType.MovieDirector)
                {
                    audioItem.StartTime += offset;
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps Children index-aligned with the model's items, so each index in the event is used
        /// directly on Children.
        /// </summary>
        void TrackViewModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            isItemRemoved = false;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first new item of an Add event is mirrored.
                    if (e.NewItems.Count > 0)
                    {
                        var newViewModel = new EasyModeMusicItemViewModel(e.NewItems[0] as VisualItem, this);
                        this.Children.Insert(e.NewStartingIndex, newViewModel);

                        // The item after the inserted one, and the item that moves into a removed
                        // item's place, get IsDoubleFadeIn set.
                        if ((e.NewStartingIndex + 1) < this.Children.Count)
                        {
                            var avVM = this.Children[e.NewStartingIndex + 1] as EasyModeMusicItemViewModel;
                            if (avVM != null)
                            {
                                avVM.IsDoubleFadeIn = true;
                            }
                        }
                        var easyModel = EditingViewSolution.EditViewModel.CurrentEasyModel;
                        if (newViewModel.IsSelected)
                        {
                            easyModel.AddSelector(newViewModel);
                        }
                        // Effects applied to all items are not applied to new items while the
                        // status is CreatingAccessMedia.
                        if (EditingSolution.CurrentStatus != EditingStatus.CreatingAccessMedia)
                            ApplyAllEffect(e.NewItems[0] as VisualItem);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // An index past the end of Children is ignored; otherwise the item leaves the
                    // selection, its fade transitions are reported through CheckDeleted, and it is
                    // disposed and removed.
                    if (e.OldStartingIndex < this.Children.Count)
                    {
                        var currentVM = this.Children[e.OldStartingIndex] as EasyModeVisualItemViewModel;
                        var easyModel = EditingViewSolution.EditViewModel.CurrentEasyModel;
                        if (currentVM.IsSelected)
                        {
                            easyModel.RemoveSelector(currentVM);
                        }
                        if (currentVM is EasyModeMusicItemViewModel)
                        {
                            var fadeInTrans = (currentVM as EasyModeMusicItemViewModel).FadeInTransition.DataModel as TransitionItem;
                            if (fadeInTrans != null)
                            {
                                SetTransDurationViewModel.CheckDeleted(fadeInTrans);
                            }
                            fadeInTrans = (currentVM as EasyModeMusicItemViewModel).FadeOutTransition.DataModel as TransitionItem;
                            if (fadeInTrans != null)
                            {
                                SetTransDurationViewModel.CheckDeleted(fadeInTrans);
                            }
                        }

                        this.Children[e.OldStartingIndex].Dispose();
                        this.Children.RemoveAt(e.OldStartingIndex);

                        if (e.OldStartingIndex < this.Children.Count)
                        {
                            var avVM = this.Children[e.OldStartingIndex] as EasyModeMusicItemViewModel;
                            if (avVM != null)
                            {
                                avVM.IsDoubleFadeIn = true;
                            }
                        }
                        isItemRemoved = true;
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    for (int i = this.Children.Count - 1; i >= 0; i--)
                    {
                        var currentVM = this.Children[i] as EasyModeVisualItemViewModel;
                        var easyModel = EditingViewSolution.EditViewModel.CurrentEasyModel;
                        if (currentVM.IsSelected)
                        {
                            easyModel.RemoveSelector(currentVM);
                        }
                        this.Children[i].Dispose();
                        this.Children.RemoveAt(i);
                    }
                    break;
                // Replace and Move are only logged, so Children are not updated for them.
                case NotifyCollectionChangedAction.Replace:
                    NVTrace.ErrorOutput("EasyModeMusicTracks does not support NotifyCollectionChangedAction.Replace");
                    break;
                case NotifyCollectionChangedAction.Move:
                    NVTrace.ErrorOutput("EasyModeMusicTracks does not support NotifyCollectionChangedAction.Move");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Deselects every child that is selected; the loop casts each child to
        /// EasyModeMusicItemViewModel.
        /// </summary>
        internal void ClearAllSelecting()
        {
            foreach (EasyModeMusicItemViewModel item in this.Children)
            {
                if (item.IsSelected)
                {
                    item.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// In Insert mode, turns a fitting insert into Default and shifts later items when needed.
        /// The scan stops at the first item, in list order, that contains point, ends at it or
        /// starts after it. Example: insert 5s at 10s with the next item at 13s: the 3s gap is
        /// short, so items from 13s shift by 2s and the next starts at 15s. With a point inside an
        /// item or after all items, Insert mode is passed to the model.
        /// </summary>
        public void InsertItems(List<VisualItem> items, long point, TrackOperateMode mode)
        {
            // For insert mode, insert the item and push the tracks from the point.
            if (mode == TrackOperateMode.Insert)
            {
                long duration = 0;
                foreach (var item in items)
                {
                    duration += item.Duration;
                }

                foreach (var item in _model.ReadOnlyItems)
                {
                    if (point >= item.StartTime && point <= item.StartTime + item.Duration)
                    {
                        break;
                    }
                    // First Clip.
                    if (point < item.StartTime)
                    {
                        if (item.StartTime - point > duration)
                        {
                            // Gap is too big then insert the new item directly.
                            mode = TrackOperateMode.Default;
                            break;
                        }
                        else
                        {
                            var shift = duration - (item.StartTime - point);
                            _model.Shift(item.StartTime, shift);
                            // Update the insert mode to defalut mode, avoid it to shift again.
                            mode = TrackOperateMode.Default;
                            break;
                        }
                    }
                }
            }
            _model.Insert(items, point, mode);
            AddAudioTransition(items);
        }

        /// <summary>
        /// Adds a fade-in and a fade-out to each SourceItem, each no longer than
        /// AudioTransitionDuration converted to frames at the project frame rate and limited by
        /// QueryLimitedTime; a transition that would have zero or negative length is not set.
        /// </summary>
        private void AddAudioTransition(List<VisualItem> items)
        {
            foreach (var item in items)
            {
                var temp = item as SourceItem;
                if (temp != null)
                {
                    long duration = RefTime.DurationToFrameCount(AssetConfiguration.AudioTransitionDuration * RefTime.UNIT_PER_SECOND, EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
                    long min = 0, max = 0;

                    var tranItem = TimelineHelper.CreateFadeInTransition(EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
                    tranItem.TransitionType = TransitionType.FadeIn;
                    tranItem.StartTime = temp.StartTime;
                    // The fade-in runs from the item start to the start plus d, capped at the
                    // limit max; min and max are reused by the fade-out query below.
                    TransitionItem.QueryLimitedTime(ref min, ref max, temp, tranItem.TransitionType, false, false);
                    tranItem.Duration = System.Math.Min(max - temp.StartTime, duration);
                    if (tranItem.Duration > 0)
                    {
                        temp.FadeInTransition = tranItem;
                    }

                    tranItem = TimelineHelper.CreateFadeOutTransition(EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
                    tranItem.TransitionType = TransitionType.FadeOut;
                    TransitionItem.QueryLimitedTime(ref min, ref max, temp, tranItem.TransitionType, true, false);
                    // For an item from s to e and length d, the fade-out starts at the later of
                    // min and e - d and lasts the smaller of e minus that start and d.
                    tranItem.StartTime = System.Math.Max(min, temp.StartTime + temp.Duration - duration);
                    tranItem.Duration = System.Math.Min(temp.StartTime + temp.Duration - tranItem.StartTime, duration);
                    if (tranItem.Duration > 0)
                    {
                        temp.FadeOutTransition = tranItem;
                    }
                }
            }
        }

        /// <summary>
        /// Same Insert-mode handling as InsertItems for one item, skipping the item itself while
        /// scanning; it does not add fades.
        /// </summary>
        public void Insert(VisualItem item, long point, TrackOperateMode mode)
        {
            if (item != null)
            {
                // For insert mode, insert the item and push the tracks from the point.
                if (mode == TrackOperateMode.Insert)
                {
                    foreach (var temp in _model.ReadOnlyItems)
                    {
                        if (temp != item)
                        {
                            if (point >= temp.StartTime && point <= temp.StartTime + temp.Duration)
                            {
                                break;
                            }
                            // First Clip.
                            if (point < temp.StartTime)
                            {
                                if (temp.StartTime - point > item.Duration)
                                {
                                    // Gap is too big then insert the new item directly.
                                    mode = TrackOperateMode.Default;
                                    break;
                                }
                                else
                                {
                                    var shift = item.Duration - (temp.StartTime - point);
                                    _model.Shift(temp.StartTime, shift);
                                    // Update the insert mode to defalut mode, avoid it to shift again.
                                    mode = TrackOperateMode.Default;
                                    break;
                                }
                            }
                        }
                    }
                }
                // The old start time is cleared so only point places the item on this track.
                item.StartTime = 0;
                var items = new List<VisualItem>();
                items.Add(item);
                _model.Insert(items, point, mode);
            }
        }

        public void RemoveAll()
        {
            _model.RemoveAll();
        }
        public void Remove(VisualItem item)
        {
            // For remove item operate, there is no need to move nothing, it is default mode.
            _model.Remove(item, TrackOperateMode.Default);
        }

        public void Remove(IList<VisualItem> items)
        {
            // For remove item operate, there is no need to move nothing, it is default mode.
            _model.Remove(items, TrackOperateMode.Default);
        }

        /// <summary>
        /// Unsubscribes from the model before the base disposal; the child view models are disposed
        /// in OnUnLoaded, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _model.PropertyChanged -= Track_PropertyChanged;
            _currentItem = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Insert target chosen by QueryCanInsert: the timeline time and its horizontal offset.
        /// </summary>
        struct InsertStruct
        {
            public long Time;
            public double Offset;
        }

        /// <summary>
        /// Dragging Adorners.
        /// </summary>
        /// <param name="items"></param>
        private void UpdateDraggingAdorner(List<VisualItem> items, double offset)
        {
            // Passing null items clears the adorner with an empty list. Otherwise the offset
            // becomes a time and each item is drawn from that time plus its own StartTime, its
            // width being the offset difference between its end and start.
            var parent = EditingViewSolution.EditViewModel.CurrentEasyModel;
            if (parent != null)
            {
                if (_draggingAdorner != null)
                {
                    List<DraggingItem> dragItems = new List<DraggingItem>();
                    var contentScrollViewer = View != null ? this.View.FindParentByName("EasyModeContentScrollViewer") as ScrollViewer : null;
                    
                    if (items != null)
                    {
                        var _offset = parent.GetTimeByPos(offset);
                        foreach (var item in items)
                        {
                            DraggingItem draggingItem = new DraggingItem();
                            draggingItem.StartOffset = EasyModeConstant.GetMarginFromTime(_offset + item.StartTime, parent.EasyModeUIHeight);
                            draggingItem.Duration = EasyModeConstant.GetMarginFromTime(_offset + item.StartTime + item.Duration, parent.EasyModeUIHeight) - EasyModeConstant.GetMarginFromTime(_offset + item.StartTime, parent.EasyModeUIHeight);
                            draggingItem.Text = item.Name;
                            // Items starting past the right edge of the visible scroll area are
                            // left out; without a scroll viewer every item is kept.
                            if (contentScrollViewer == null || draggingItem.StartOffset <= contentScrollViewer.ActualWidth + contentScrollViewer.HorizontalOffset)
                            {
                                dragItems.Add(draggingItem);
                            }
                        }
                    }
                    if (_draggingAdorner != null)
                    {
                        _draggingAdorner.UpdateDraggingAdorner(dragItems, 0);
                    }
                }
            }
        }
    }
}
