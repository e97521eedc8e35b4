/*
 * Drives one media group in the asset library. It keeps a selection of asset view models and
 * applies grouping, sorting and filtering to the default collection view of its items. It also
 * handles rubber-band selection and arrow-key selection in the list and thumbnail views. For
 * subclip-capable groups it mirrors the tree of assets and their subclips into one flat
 * collection, kept in step by collection-changed handlers, and the views, selection ranges and
 * scrolling index into that flat list. Every selection change passes through one
 * ObservableCollection whose change handler updates the preview panel. Regrouping is skipped while
 * a per-view-mode "updated" flag is set, so callers clear the flags before an update is meant to
 * rebuild anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Ellemex.License;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.NVResources;
using System.Windows.Threading;

namespace SelleVan.EditingUI
{
    public class MediaGroupViewModel : EditableGroupViewModel, IDirectionKeySelector, IMediaGroupViewModel
    {
        #region Protected Data

        /// <summary>
        /// True when Type has any of the Video, Picture or Audio bits set. A group whose Type is
        /// only MyMusic gets false here, so AssetPreviewViewModel stays null and every preview
        /// update in this class is skipped.
        /// </summary>
        protected bool IsAssetPreviewEnabled
        {
            get
            {
                return (Type & (MediaTypes.Video | MediaTypes.Picture | MediaTypes.Audio)) != 0;
            }
        }

        /// <summary>
        /// Groups whose Type shares a bit with this mask keep the flattened child-plus-subclip
        /// list; the constructor, ChildrenAndGrandChildrenCollection and Dispose all test against
        /// it.
        /// </summary>
        protected static readonly MediaTypes SupportSubClipTypes = MediaTypes.Video | MediaTypes.MyMusic;
        /// <summary>
        /// The current selection. Entries are added and removed only together with setting the
        /// item's IsSelected, so membership and the flag stay in sync; its CollectionChanged
        /// handler drives the preview.
        /// </summary>
        protected ObservableCollection<AssetViewModel> _selectItems;
        /// <summary>
        /// The item that keyboard and range selection measure from; its setter also moves the Shift
        /// anchor and the preview.
        /// </summary>
        protected AssetViewModel _latestSelectedItem;
        protected AssetPreviewViewModel _assetPreviewViewModel;

        #endregion

        #region Private Data

        /// <summary>
        /// Set by OnLoaded from named children of the loaded view; each assignment rebuilds the
        /// auto-scroller for whichever mode the parent is currently in.
        /// </summary>
        private FrameworkElement _listViewContainer;
        private FrameworkElement _thumbnailViewContainer;
        /// <summary>
        /// Column and direction of the list-mode sort; UpdateListViewGroup applies a custom sort
        /// only when the direction has a value.
        /// </summary>
        private String _selectedColumnName;
        private ListSortDirection? _selectedColumnSortDirection;
        /// <summary>
        /// Raised by OnImportedStarted and consumed by the first CollectionAdded call during an
        /// import, which then clears the old selection once.
        /// </summary>
        private bool _needsClearSelected;
        /// <summary>
        /// Marks a pending scroll to the last imported item; it stays set when the target container
        /// is not available yet, so OnLoaded can retry later.
        /// </summary>
        private bool _needsScroolIntoView;
        /// <summary>
        /// True between the start and end of a rubber-band drag; the command CanExecute checks read
        /// it to disable select, delete and rename while dragging.
        /// </summary>
        protected bool _isRectSelecting;
        protected RectangleSelectAdorner _rectSelectAdorner;
        protected FrameworkElement _currentView;
        /// <summary>
        /// Scrolls the container while a drag nears its edge and raises OffsetChanged so the
        /// selection rectangle can be redrawn.
        /// </summary>
        AutoScroller _autoScroller;

        /// <summary>
        /// Coordinate space for all rubber-band points and the host of the selection adorner; null
        /// until InitAutoScroller finds it in the container.
        /// </summary>
        ScrollContentPresenter _scrollContent;
        /// <summary>
        /// Drag start in scroll-content coordinates at the time of the mouse press; it is
        /// re-translated through the auto-scroller whenever the content scrolls.
        /// </summary>
        Point _rectSelStartPoint;

        /// <summary>
        /// Flat list in which each child is directly followed by its own children (subclips), e.g.
        /// [A, A.1, A.2, B]; used only for subclip-capable types.
        /// </summary>
        ObservableCollection<TreeViewItemViewModel> _childrenAndGrandChildren = new ObservableCollection<TreeViewItemViewModel>();
        /// <summary>
        /// Cache flags: when set, the matching thumbnail or list update returns without touching
        /// the collection view.
        /// </summary>
        bool _isThumbnailGroupUpdated;
        bool _isListViewGroupUpdated;

        DelegateCommand<object> _selectAllCommand;
        DelegateCommand<object> _refreshCommand;
        DelegateCommand<object> _selectNothingCommand;
        DelegateCommand<object> _deleteItemsCommand;
        DelegateCommand<object> _renameItemCommand;

        /// <summary>
        /// Modal wait dialog shown by RefreshItems; CloseProgressDialog closes it and nulls both
        /// fields so the next refresh can show a new one.
        /// </summary>
        private ProgressDlg _progressDialog;
        private ProgressEventViewModel<int> _progressViewModel = null;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Builds the selection collection first, then the flattened list (for subclip-capable
        /// types), then applies the stored sort, group and filter modes.
        /// </summary>
        public MediaGroupViewModel(SelleVan.AssetsManager.EditableGroup group, TreeViewItemViewModel parent)
            : base(group, parent)
        {
            _selectItems = new ObservableCollection<AssetViewModel>();
            _selectItems.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectItems_CollectionChanged);

            // Only subclip-capable groups mirror the tree; other types read base.Children directly
            // through ChildrenAndGrandChildrenCollection.
            if ((((SelleVan.AssetsManager.StaticGroup)group).Type & SupportSubClipTypes) != MediaTypes.None )
            {
                if (base.Children != null && base.Children.Count > 0)
                {
                    // idx is the flat position of the next child: each child takes one slot plus
                    // one per subclip. With A having two subclips and B none, A goes to 0
                    // (subclips at 1 and 2) and B goes to 3.
                    int idx = 0;
                    for (int i = 0; i < base.Children.Count; ++i)
                    {
                        TreeViewItemViewModel item = base.Children[i];

                        AddChild(idx++, item);

                        if (item.Children != null)
                        {
                            idx += item.Children.Count;
                        }
                    }
                }

                // Later adds and removes on the direct children are mirrored into the flat list by
                // Children_CollectionChanged.
                base.Children.CollectionChanged += Children_CollectionChanged;
            }

            // Runs last, so the flat list it groups already contains every existing item.
            InitGroupAndShow();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Assigning (including null on unload) re-runs InitAutoScroller, so the scroller follows
        /// the container that matches the parent's view mode.
        /// </summary>
        public FrameworkElement ListViewContainer
        {
            get { return _listViewContainer; }
            set
            {
                _listViewContainer = value;
                InitAutoScroller();
            }
        }
        public FrameworkElement ThumbnailViewContainer 
        {
            get { return _thumbnailViewContainer; }
            set
            {
                _thumbnailViewContainer = value;
                InitAutoScroller();
            }
        }

        /// <summary>
        /// Counts direct children only; subclips in the flattened list are not included.
        /// </summary>
        public int Count
        {
            get
            {
                return base.Children.Count;
            }
        }

        /// <summary>
        /// Plain stored values; nothing is re-sorted until UpdateListViewGroup runs with the list
        /// flag cleared.
        /// </summary>
        public string SelectedColumnName
        {
            get { return _selectedColumnName; }
            set
            {
                _selectedColumnName = value;
            }
        }

        public ListSortDirection? SelectedColumnSortDirection
        {
            get { return _selectedColumnSortDirection; }
            set { _selectedColumnSortDirection = value; }
        }

        public ObservableCollection<AssetViewModel> SelectedItems
        {
            get { return _selectItems;  }
        }

        /// <summary>
        /// Besides storing the value, the setter moves the Shift anchor and may retarget the
        /// preview, so it runs side effects even when the value is unchanged.
        /// </summary>
        public AssetViewModel LatestSelectedItem
        {
            get { return _latestSelectedItem; }
            set
            {
                if (_latestSelectedItem != value)
                {
                    _latestSelectedItem = value;

                    OnPropertyChanged("LatestSelectedItem");
                }

                // The live keyboard state is read: while Shift is held the anchor is left where it
                // was, so Shift-driven range moves extend from a fixed start. IndexOf returns -1
                // for an item hidden by the filter, which the anchor getter reads as 0.
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
                {
                    IList<TreeViewItemViewModel> allChildren = this.GetAllChildrenList();
                    if (allChildren != null)
                    {
                        ExtendedSelectionAnchorIndex = allChildren.IndexOf(_latestSelectedItem);
                    }
                }

                if (AssetPreviewViewModel != null)
                {
                    // LatestSelectedItem.IsSelected may not be true, so do not associate the preview.
                    // It might be wrong selection, i.e. it is not handled as a selection. Apparently it is handled
                    // in some odd manner.
                    // In this case, just wait until the click got routed through OnClickSelected(). 
                    if (_latestSelectedItem == null || _latestSelectedItem.IsSelected)
                    {
                        AssetPreviewViewModel.CurrentAsset = _latestSelectedItem as IAssetPreviewer;
                    }
                }
            }
        }

        /// <summary>
        /// Created on first access and only for Video, Picture or Audio groups; it is null for all
        /// others.
        /// </summary>
        public AssetPreviewViewModel AssetPreviewViewModel
        {
            get
            {
                if (_assetPreviewViewModel == null && IsAssetPreviewEnabled )
                {
                    _assetPreviewViewModel = ViewModelCreater.CreateAssetPreviewViewModel(this, Type);
                }

                return _assetPreviewViewModel;
            }
        }

        /// <summary>
        /// The flag makes the first asset added during the import clear the old selection; focusing
        /// the view lets the later item focus and scrolling take effect.
        /// </summary>
        public void OnImportedStarted()
        {
            _needsClearSelected = true;

            FrameworkElement CurrentView = CurrentViewContainer;
            if (CurrentView != null && !CurrentView.IsFocused)
            {
                CurrentView.Focus();
            }
        }

        /// <summary>
        /// Selects and focuses the last entry of the source collection, which is the most recently
        /// appended item, then scrolls it into view if a scroll is pending.
        /// </summary>
        public void OnImportedCompleted()
        {
            int count = ChildrenAndGrandChildrenCollection.Count;
            if (count > 0)
            {
                LatestSelectedItem = ChildrenAndGrandChildrenCollection[count - 1] as AssetViewModel;
                if (LatestSelectedItem.View != null)
                {
                    LatestSelectedItem.View.Focus();
                }
            }

            ScrollIntoLastImported();
        }

        /// <summary>
        /// Applies the brush to each selected item that implements ILabelable; other selected items
        /// are left as they are.
        /// </summary>
        public void SetLabels(Brush brush)
        {
            foreach (AssetViewModel assetVM in SelectedItems)
            {
                if (assetVM is ILabelable)
                {
                    (assetVM as ILabelable).Label2 = brush;
                }
            }
        }

        /// <summary>
        /// Sample files are never deleted. Whole assets are removed from the group after an
        /// optional user confirmation, while subclips are detached from their parent file;
        /// everything happens inside one undo unit.
        /// </summary>
        public void RemoveSelectedAssets()
        {
            if (SelectedItems.Count <= 0)
            {               
                return;
            }

            List<AssetViewModel> avms = new List<AssetViewModel>();
            // Walking backwards collects the non-sample items in reverse selection order; if only
            // samples were selected, nothing happens.
            for (int i = SelectedItems.Count - 1; i >= 0; i--)
            {
                AssetViewModel target = SelectedItems[i];

                if (target is FileAssetViewModel)
                {
                    FileAssetViewModel assetVm = target as FileAssetViewModel;
                    if (assetVm.IsSampleFile)
                    {
                        continue;
                    }
                }

                avms.Add(target);
            }

            if (avms.Count <= 0)
            {
                return;
            }

            bool isRemoveAfterTimeline = false;
            bool refCountBiggerThan0 = false;
            List<Asset> delmodel = new List<Asset>();
            // Subclips are not added to delmodel; they are removed from their parent file further
            // below instead of through RemoveAssets.
            for (int i = avms.Count - 1; i >= 0; i--)
            {
                AssetViewModel target = avms[i];
                if (target != null && !(target is SubClipViewModel))
                {
                    isRemoveAfterTimeline = true;
                    delmodel.Add(target.Model);
                }
            }

            if (isRemoveAfterTimeline)
            {
                foreach (Asset model in delmodel)
                {
                    if (model != null && model.ReferenceCount > 0)
                    {
                        refCountBiggerThan0 = true;
                        break;
                    }
                }

                // The confirmation is asked only when some asset to delete has a reference count
                // above zero; declining returns before any undo unit is started.
                if (refCountBiggerThan0)
                {
                    if (!AssetPaletteHelper.QueryAssetDelete())
                    {
                        return;
                    }
                }
            }

            // When a referenced asset is being deleted, the undo unit is given the
            // timeline-changed callback.
            if (!refCountBiggerThan0)
            {
                History.Start("UndoUnit_DeleteAssets");
            }
            else
            {
                History.Start("UndoUnit_DeleteAssets", EditingViewSolution.OnTimelineChanged);
            }

            // Each item is deselected before its model goes away, which also refreshes the preview
            // through the selection change handler.
            for (int i = avms.Count - 1; i >= 0; i--)
            {
                AssetViewModel target = avms[i];
                if (target != null)
                {
                    RemoveSelectedItem(target);

                    if (target is SubClipViewModel)
                    {
                        (((target.Parent as AVFileViewModel).Model as AVFile)).RemoveSubClip( (target.Model as SubClip) );
                    }
                }
            }

            // Removing the collected whole-asset models from the group happens before the commit,
            // so removal and subclip detachment are undone together.
            AssetPaletteHelper.RemoveAssets((_model as EditableGroup), delmodel);
            History.Commit();
        }

        /// <summary>
        /// Returns the label shared by all labeled selected items, ignoring items whose label is
        /// null. Labels red, null, red give red; red and blue give null; no labels at all gives
        /// null.
        /// </summary>
        public Brush GetSelectedLabel()
        {
            Brush brush = null;
            foreach (AssetViewModel assetVM in SelectedItems)
            {
                if (assetVM is ILabelable)
                {
                    Brush tempBrush = (assetVM as ILabelable).Label2;
                    if (tempBrush != null)
                    {
                        if (brush == null)
                        {
                            brush = tempBrush;
                        }
                        else if (!brush.Equals(tempBrush))
                        {
                            return null;
                        }
                    }
                }
            }

            return brush;
        }

        /// <summary>
        /// Deselects only items that are in the selection; the rename command is re-evaluated in
        /// every case because it requires exactly one selected item.
        /// </summary>
        public void RemoveSelectedItem(AssetViewModel assetVM)
        {
            if (assetVM != null && _selectItems.Contains(assetVM))
            {
                _selectItems.Remove(assetVM);
                assetVM.IsSelected = false;
            }

            RenameItemCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The guard is IsSelected rather than membership, which relies on the two being kept in
        /// sync by these helpers.
        /// </summary>
        public void AddSelectedItem(AssetViewModel assetVM)
        {       
            if (assetVM != null && !assetVM.IsSelected)
            {
                _selectItems.Add(assetVM);
                assetVM.IsSelected = true;
            }

            RenameItemCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Removes items one at a time from the end, so each removal raises its own Remove
        /// notification and the preview is updated step by step rather than through a Reset.
        /// </summary>
        public void ClearSelectedItems()
        {
            for (int i = _selectItems.Count - 1; i >= 0; i--)
            {
                AssetViewModel selectedItem = _selectItems[i];
                selectedItem.IsSelected = false;
                _selectItems.Remove(selectedItem);
            }

            RenameItemCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Keeps assetVM (if selected) and deselects all others; null entries are left in place.
        /// </summary>
        public void ClearOtherSelectedItems(AssetViewModel assetVM)
        {
            for (int i = _selectItems.Count - 1; i >= 0; i--)
            {
                AssetViewModel selectedItem = _selectItems[i];

                if (selectedItem != null && selectedItem != assetVM)
                {
                    selectedItem.IsSelected = false;
                    _selectItems.Remove(selectedItem);
                }
            }
        }

        /// <summary>
        /// Called when a grouping option changes elsewhere. It re-applies grouping for this group
        /// only in the cases tested below, and only for groups whose Type is exactly Video, Picture
        /// or Audio.
        /// </summary>
        public void UpdateGroupAccordingGroupProperty(GroupMode groupingMode)
        {
            if (this.Type == MediaTypes.Video || this.Type == MediaTypes.Picture || this.Type == MediaTypes.Audio)
            {
                // In list mode, only None or Date invalidate the cache, and regrouping runs only
                // when a column sort direction is set and either the mode is None or it is Date
                // with the Duration column selected.
                if (this.FindParent<MediaDataViewModel>().ViewMode == AssetsViewMode.ListMode)
                {
                    if (groupingMode == GroupMode.None || (groupingMode == GroupMode.Date))
                    {
                        _isListViewGroupUpdated = _isThumbnailGroupUpdated = false;

                        // should update dispalyed ui, such as GroupBox Header.
                        if (this.SelectedColumnSortDirection.HasValue && (groupingMode == GroupMode.None ||((groupingMode == GroupMode.Date) &&  (this.SelectedColumnName == Strings.AssetsManagerArrangeByDuration))))
                        {
                            UpdateGroupSilently();
                        }
                    }
                }
                else
                {
                    // In thumbnail mode, regrouping runs when the mode is None, equals the current
                    // mode, is Date while sorting by Oldest, or is Duration while sorting by
                    // Shortest.
                    if (groupingMode == GroupMode.None || groupingMode == this.CurrentGroupMode || (groupingMode == GroupMode.Date && CurrentSortMode == SortMode.Oldest) || (groupingMode == GroupMode.Duration && this.CurrentSortMode == SortMode.Shortest))
                    {
                        _isListViewGroupUpdated = _isThumbnailGroupUpdated = false;
                        UpdateGroupSilently();
                    }
                }
            }   
        }

        /// <summary>
        /// Regroups when the changed filter is the active one, or when FavoritesOnly changed while
        /// All is active and the group is grouped by file-analysis content names.
        /// </summary>
        public void UpdateGroupAccordingFilterProperty(FilterMode filterMode)
        {
            if (this.Type == MediaTypes.Video || this.Type == MediaTypes.Picture || this.Type == MediaTypes.Audio)
            {
                if (filterMode == CurrentFilterMode)
                {
                    _isListViewGroupUpdated = _isThumbnailGroupUpdated = false;
                    UpdateGroupSilently();
                }
                else
                {
                    // all is checked and current group mode is face ,scene and place,also update group
                    if ((filterMode == FilterMode.FavoritesOnly) && (CurrentFilterMode == FilterMode.All) && (CurrentGroupMode == GroupMode.ContentNameFromFileAnalysis))
                    {
                        _isListViewGroupUpdated = _isThumbnailGroupUpdated = false;
                        UpdateGroupSilently();
                    }
                }
            }
        } 

        /// <summary>
        /// Re-applies grouping for the parent's current view mode; nothing happens without a
        /// MediaDataViewModel ancestor or for other media types. Without bForceUpdate a set cache
        /// flag makes this a no-op.
        /// </summary>
        public void UpdateGroupSilently(bool bForceUpdate = false)
        {
            if(bForceUpdate)
            {
                _isThumbnailGroupUpdated = _isListViewGroupUpdated = false;
            }

            if (Type == MediaTypes.Video || Type == MediaTypes.Picture)
            {
                GroupMode groupingMode = this.CurrentGroupMode;
                MediaDataViewModel mediaListVM = this.FindParent<MediaDataViewModel>();
                if (mediaListVM != null)
                {
                    AssetsViewMode assetsViewMode = mediaListVM.ViewMode;
                    UpdateGroup(groupingMode, assetsViewMode);
                }
            }
            else if (Type == MediaTypes.Audio)
            {
                GroupMode groupingMode = this.CurrentGroupMode;
                MediaDataViewModel mediaListVM = this.FindParent<MediaDataViewModel>();
                if (mediaListVM != null)
                {
                    AssetsViewMode assetsViewMode = mediaListVM.ViewMode;
                    UpdateAudioGroup(groupingMode, assetsViewMode);
                }
            }
        }

        #region Dependency Property For Grouping And Sorting

        /// <summary>
        /// Direction of Group By
        /// </summary>
        public MediaSortDirection CurrentGroupbyDirection
        {
            get { return (MediaSortDirection)GetValue(CurrentGroupbyDirectionProperty); }
            set
            {
                SetValue(CurrentGroupbyDirectionProperty, value);
            }
        }

        /// <summary>
        /// Changing the direction clears only the thumbnail cache, so list mode is not rebuilt by
        /// this change.
        /// </summary>
        public static readonly DependencyProperty CurrentGroupbyDirectionProperty =
            DependencyProperty.Register("CurrentGroupbyDirection", typeof(MediaSortDirection), typeof(MediaGroupViewModel),
            new UIPropertyMetadata(MediaSortDirection.Ascending, new PropertyChangedCallback(OnCurrentGroupbyDirectionChanged)));
        /// <summary>
        /// Rebuilds grouping for the current view mode straight away; it reaches the parent through
        /// MediaDataViewModel.
        /// </summary>
        private static void OnCurrentGroupbyDirectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MediaGroupViewModel metaDataMgrViewModel = sender as MediaGroupViewModel;
            if (metaDataMgrViewModel != null)
            {
                metaDataMgrViewModel.IsThumbnailGroupUpdated = false;

                if (metaDataMgrViewModel.Type == MediaTypes.Video || metaDataMgrViewModel.Type == MediaTypes.Picture)
                {
                    metaDataMgrViewModel.UpdateGroup(metaDataMgrViewModel.CurrentGroupMode, metaDataMgrViewModel.MediaDataViewModel.ViewMode);
                }
                else if (metaDataMgrViewModel.Type == MediaTypes.Audio)
                {
                    metaDataMgrViewModel.UpdateAudioGroup(metaDataMgrViewModel.CurrentGroupMode, metaDataMgrViewModel.MediaDataViewModel.ViewMode);
                }
            }
        }

        public MediaSortDirection CurrentSortbyDirection
        {
            get { return (MediaSortDirection)GetValue(CurrentSortbyDirectionProperty); }
            set
            {
                SetValue(CurrentSortbyDirectionProperty, value);
            }
        }

        public static readonly DependencyProperty CurrentSortbyDirectionProperty =
            DependencyProperty.Register("CurrentSortbyDirection", typeof(MediaSortDirection), typeof(MediaGroupViewModel),
            new UIPropertyMetadata(MediaSortDirection.Ascending, new PropertyChangedCallback(OnCurrentSortbyDirectionChanged)));
        /// <summary>
        /// Same pattern as the group-by direction: clear the thumbnail cache, then re-apply
        /// grouping for the current view mode.
        /// </summary>
        private static void OnCurrentSortbyDirectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MediaGroupViewModel metaDataMgrViewModel = sender as MediaGroupViewModel;
            if (metaDataMgrViewModel != null)
            {
                metaDataMgrViewModel.IsThumbnailGroupUpdated = false;

                if (metaDataMgrViewModel.Type == MediaTypes.Video || metaDataMgrViewModel.Type == MediaTypes.Picture)
                {
                    metaDataMgrViewModel.UpdateGroup(metaDataMgrViewModel.CurrentGroupMode, metaDataMgrViewModel.MediaDataViewModel.ViewMode);
                }
                else if (metaDataMgrViewModel.Type == MediaTypes.Audio)
                {
                    metaDataMgrViewModel.UpdateAudioGroup(metaDataMgrViewModel.CurrentGroupMode, metaDataMgrViewModel.MediaDataViewModel.ViewMode);
                }
            }
        }

        /// <summary>
        /// Group By
        /// </summary>
        public GroupMode CurrentGroupMode
        {
            get { return (GroupMode)GetValue(CurrentGroupModeProperty); }
            set 
            {
                SetValue(CurrentGroupModeProperty, value);
            }
        }

        /// <summary>
        /// The default is default(GroupMode); InitGroupAndShow replaces it with the stored setting
        /// during construction.
        /// </summary>
        public static readonly DependencyProperty CurrentGroupModeProperty =
            DependencyProperty.Register("CurrentGroupMode", typeof(GroupMode), typeof(MediaGroupViewModel),
            new UIPropertyMetadata(default(GroupMode), new PropertyChangedCallback(OnCurrentGroupModeChanged)));
        /// <summary>
        /// Rebuilds grouping for the new mode, then writes the new mode back to AssetsConfig for
        /// the group's type, so each change is persisted.
        /// </summary>
        private static void OnCurrentGroupModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MediaGroupViewModel ViewModel = sender as MediaGroupViewModel;
            if (ViewModel != null)
            {
                ViewModel.IsThumbnailGroupUpdated = false;
                if (ViewModel.Type == MediaTypes.Video || ViewModel.Type == MediaTypes.Picture)
                {
                    AssetsViewMode assetsViewMode = ViewModel.FindParent<MediaDataViewModel>().ViewMode;
                    GroupMode groupingMode = ViewModel.CurrentGroupMode;
                    ViewModel.UpdateGroup(groupingMode, assetsViewMode);

                    if (ViewModel.Type == MediaTypes.Video)
                    {
                        ViewModel.AssetsConfig.VideoGroupGroupMode = (GroupMode)e.NewValue;
                    }
                    else if (ViewModel.Type == MediaTypes.Picture)
                    {
                        ViewModel.AssetsConfig.PictureGroupGroupMode = (GroupMode)e.NewValue;

                        // For pictures grouped by AI tag, person or place, an analytics event is
                        // sent; groupName stays empty for other modes and then nothing is sent.
                        string groupName = "";
                        if (groupingMode == GroupMode.AITag)
                        {
                            groupName = "Group by AI Tags";
                        }
                        else if (groupingMode == GroupMode.Face)
                        {
                            groupName = "Group by Persons";
                        }
                        else if (groupingMode == GroupMode.Place)
                        {
                            groupName = "Group by Places";
                        }

                        if (!string.IsNullOrEmpty(groupName))
                        {
                            // Counts direct picture children that are not CreateBy items for the
                            // chosen mode and whose group value is not the "Other" name; that
                            // count goes with the level-3 event.
                            int detectedCount = 0;
                            for (int i = ViewModel.Children.Count - 1; i >= 0; i--)
                            {
                                PictureFileViewModel picture = ViewModel.Children[i] as PictureFileViewModel;
                                if (picture == null)
                                {
                                    continue;
                                }

                                if (groupingMode == GroupMode.AITag && !picture.CreateByAITag && picture.GroupAITag != Strings.AssetsManagerNameGroupOther)
                                {
                                    detectedCount++;
                                }
                                else if (groupingMode == GroupMode.Place && !picture.CreateByPlace && picture.GroupPlace != Strings.AssetsManagerNameGroupOther)
                                {
                                    detectedCount++;
                                }
                                else if (groupingMode == GroupMode.Face && !picture.CreateByFace && picture.GroupFace != Strings.AssetsManagerNameGroupOther)
                                {
                                    detectedCount++;
                                }
                            }

                            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Group by Detect info", "Library browsing", "Editing screen");
                            GAnalyticsHelper.Instance.TrackEvent("Level 3", groupName, "Library browsing", "Editing screen", detectedCount);
                        }
                    }
                }
                else if (ViewModel.Type == MediaTypes.Audio)
                {
                    ViewModel.UpdateAudioGroup(ViewModel.CurrentGroupMode, ViewModel.FindParent<MediaDataViewModel>().ViewMode);
                    ViewModel.AssetsConfig.AudioGroupGroupMode = (GroupMode)e.NewValue;
                }
            }
        }

        /// <summary>
        /// Filter
        /// </summary>
        public FilterMode CurrentFilterMode
        {
            get { return (FilterMode)GetValue(CurrentFilterModeProperty); }
            set
            {
                SetValue(CurrentFilterModeProperty, value);
            }
        }

        /// <summary>
        /// A filter change affects both views, so the callback below clears both cache flags before
        /// regrouping.
        /// </summary>
        public static readonly DependencyProperty CurrentFilterModeProperty =
            DependencyProperty.Register("CurrentFilterMode", typeof(FilterMode), typeof(MediaGroupViewModel),
            new UIPropertyMetadata(default(FilterMode), new PropertyChangedCallback(OnCurrentFilterModeChanged)));
        private static void OnCurrentFilterModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MediaGroupViewModel metaDataMgrViewModel = sender as MediaGroupViewModel;
            if (metaDataMgrViewModel != null)
            {
                // Both flags are cleared because the list view also applies the filter predicate.
                metaDataMgrViewModel.IsListViewGroupUpdated = metaDataMgrViewModel.IsThumbnailGroupUpdated = false;
                if (metaDataMgrViewModel.Type == MediaTypes.Video || metaDataMgrViewModel.Type == MediaTypes.Picture)
                {
                    metaDataMgrViewModel.UpdateGroup(metaDataMgrViewModel.CurrentGroupMode, metaDataMgrViewModel.FindParent<MediaDataViewModel>().ViewMode);
                }
                else if (metaDataMgrViewModel.Type == MediaTypes.Audio)
                {
                    metaDataMgrViewModel.UpdateAudioGroup(metaDataMgrViewModel.CurrentGroupMode, metaDataMgrViewModel.FindParent<MediaDataViewModel>().ViewMode);
                }
            }
        }

        /// <summary>
        /// Sort By
        /// </summary>
        /// 
        public static readonly DependencyProperty CurrentSortModeProperty =
            DependencyProperty.Register("CurrentSortMode", typeof(SortMode), typeof(MediaGroupViewModel),
            new UIPropertyMetadata(SortMode.Newest, new PropertyChangedCallback(OnCurrentSortModeChanged)));

        public SortMode CurrentSortMode
        {
            get { return (SortMode)GetValue(CurrentSortModeProperty); }
            set 
            {
                SetValue(CurrentSortModeProperty, value);
            }
        }

        /// <summary>
        /// Like the group-mode callback: clears the thumbnail cache, regroups, then persists the
        /// new sort mode into AssetsConfig for the group's type.
        /// </summary>
        private static void OnCurrentSortModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MediaGroupViewModel ViewModel = sender as MediaGroupViewModel;
            if (ViewModel != null)
            {
                ViewModel.IsThumbnailGroupUpdated = false;
                if (ViewModel.Type == MediaTypes.Video || ViewModel.Type == MediaTypes.Picture)
                {
                    ViewModel.UpdateGroup(ViewModel.CurrentGroupMode, ViewModel.MediaDataViewModel.ViewMode);
                    if (ViewModel.Type == MediaTypes.Video)
                    {
                        ViewModel.AssetsConfig.VideoGroupSortMode = (SortMode)e.NewValue;
                    }
                    else if (ViewModel.Type == MediaTypes.Picture)
                    {
                        ViewModel.AssetsConfig.PictureGroupSortMode = (SortMode)e.NewValue;
                    }
                }
                else if (ViewModel.Type == MediaTypes.Audio)
                {
                    ViewModel.UpdateAudioGroup(ViewModel.CurrentGroupMode, ViewModel.MediaDataViewModel.ViewMode);
                    ViewModel.AssetsConfig.AudioGroupSortMode = (SortMode)e.NewValue;
                }
            }
        }

        #endregion Dependency Property For Grouping And Sorting

        #endregion Public Properties

        #region Private Properties
        /// <summary>
        /// Picks the list or thumbnail container according to the parent's view mode; null when no
        /// MediaDataViewModel ancestor is found or the container is not loaded.
        /// </summary>
        private FrameworkElement CurrentViewContainer
        {
            get
            {
                if (this.MediaDataViewModel != null)
                {
                    if (this.MediaDataViewModel.ViewMode == AssetsViewMode.ListMode)
                    {
                        return ListViewContainer;
                    }
                    else
                    {
                        return ThumbnailViewContainer;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The source of the default collection view that every grouping, filtering, selection and
        /// scrolling method here works on.
        /// </summary>
        public ObservableCollection<TreeViewItemViewModel> ChildrenAndGrandChildrenCollection
        {
            get
            {
                if ((this.Type & SupportSubClipTypes) != MediaTypes.None)
                {
                    return _childrenAndGrandChildren;
                }
                else
                {
                    return base.Children;
                }
            }
        }

        /// <summary>
        /// Exposed so the static property-changed callbacks, which receive only the sender, can
        /// clear the cache.
        /// </summary>
        public bool IsThumbnailGroupUpdated
        {
            get { return _isThumbnailGroupUpdated; }
            set { _isThumbnailGroupUpdated = value; }
        }

        public bool IsListViewGroupUpdated
        {
            get { return _isListViewGroupUpdated; }
            set { _isListViewGroupUpdated = value; }
        }

        /// <summary>
        /// Walks up the parent chain on every access; it is null when no MediaDataViewModel
        /// ancestor exists.
        /// </summary>
        public  MediaDataViewModel MediaDataViewModel
        {
            get
            {
                return this.FindParent<MediaDataViewModel>();
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// Commands are created on first access and cached, so bindings share one instance and
        /// RaiseCanExecuteChanged reaches them.
        /// </summary>
        public DelegateCommand<object> SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    _selectAllCommand = new DelegateCommand<object>(
                        (object param) => SelectAllItems(),
                        (object param) => IsSelectAllEnabled);
                }

                return _selectAllCommand;
            }
        }

        public DelegateCommand<object> RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    _refreshCommand = new DelegateCommand<object>(
                            (object param) => RefreshItems(),
                            (object param) => true);
                }

                return _refreshCommand;
            }
        }

        public DelegateCommand<object> SelectNothingCommand
        {
            get
            {
                if (_selectNothingCommand == null)
                {
                    _selectNothingCommand = new DelegateCommand<object>(
                        (object param) => UnSelectAllItems(),
                         (object param) => IsUnSelectAllEnabled);
                }

                return _selectNothingCommand;
            }
        }

        protected virtual Boolean IsSelectAllEnabled
        {
            get { return !_isRectSelecting;  }
        }

        protected virtual Boolean IsUnSelectAllEnabled
        {
            get { return !_isRectSelecting; }
        }

        /// <summary>
        /// Outside easy mode, the command does nothing when the license limitation value for media
        /// library upload is zero or less; otherwise it deletes the selection.
        /// </summary>
        public DelegateCommand<object> DeleteItemsCommand
        {
            get
            {
                if (_deleteItemsCommand == null)
                {
                    _deleteItemsCommand = new DelegateCommand<object>(
                         (object param) =>
                        {
                            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
                            {
                                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.MediaLibraryUpload, false, true) <= 0)
                                {
                                    return;
                                }
                            }

                            RemoveSelectedAssets();
                        },
                         (object param) =>  { return IsDeleteCommandEnabled;  });
                }

                return _deleteItemsCommand;
            }
        }

        protected virtual Boolean IsDeleteCommandEnabled
        {
            get { return IsEditable && !_isRectSelecting; }
        }

        /// <summary>
        /// Renames only the first selected item and only when that item's own rename command can
        /// run; CanExecute requires exactly one selected item and no drag in progress.
        /// </summary>
        public DelegateCommand<object> RenameItemCommand
        {
            get
            {
                if (_renameItemCommand == null)
                {
                    _renameItemCommand = new DelegateCommand<object>(
                        (object param) =>
                        {
                            if (_selectItems.Count > 0)
                            {
                                MediaAssetViewModel asset = _selectItems[0] as MediaAssetViewModel;
                                if (asset != null && asset.IRenameCommand.CanExecute(null))
                                {
                                    asset.IRenameCommand.Execute(null);
                                }
                            }
                        },
                        (object param) => { return IsRenameCommandEnabled;  } );
                }

                return _renameItemCommand;
            }
        }

        protected virtual Boolean IsRenameCommandEnabled
        {
            get { return _selectItems.Count == 1 && !_isRectSelecting; }
        }

        #endregion

        #region Mouse Event

        /// <summary>
        /// These getters return a new command object on each access, each forwarding to the
        /// matching mouse handler.
        /// </summary>
        public ICommand IMouseLButtonDownCommand
        {
            get { return new DelegateCommand<object>(OnMouseLeftButtonDown); }
        }

        public ICommand IMouseMoveCommand
        {
            get { return new DelegateCommand<object>(OnMouseMove); }
        }

        public ICommand IMouseLButtonUpCommand
        {
            get { return new DelegateCommand<object>(OnMouseLeftButtonUp); }
        }
        #endregion Mouse Event

        #region View Handle
        /// <summary>
        /// Both view modes share one default collection view, so loading the list view strips the
        /// grouping the thumbnail view added, and loading the thumbnail view restores it if
        /// missing.
        /// </summary>
        protected override void OnLoaded(object sender)
        {
            FrameworkElement view = sender as FrameworkElement;
            AssetsViewMode assetsViewMode = (AssetsViewMode)view.GetValue(AssetViewModeHelper.ViewModeProperty);
            if (assetsViewMode == AssetsViewMode.ListMode)
            {
                ListViewContainer = view.FindChildByName("ListModeDataGrid");
                // The list mode shows items ungrouped; clearing here undoes thumbnail grouping
                // left on the shared view.
                ICollectionView mDefaultView = CollectionViewSource.GetDefaultView(ChildrenAndGrandChildrenCollection);
                if (mDefaultView != null)
                {
                    mDefaultView.GroupDescriptions.Clear();
                }
            }
            else
            {
                 ThumbnailViewContainer = view.FindChildByName("ThumbnailGroup");
                 ICollectionView mDefaultView = CollectionViewSource.GetDefaultView(ChildrenAndGrandChildrenCollection);
                 // Grouping is added back only when the view has none and the mode is not Flat,
                 // using the audio description for audio groups.
                 if (mDefaultView != null && mDefaultView.GroupDescriptions.Count == 0 && CurrentGroupMode != GroupMode.Flat)
                 {
                     GroupDescription groupDesp;
                     if (Type == MediaTypes.Audio)
                     {
                         groupDesp = MediaDataGroupSortHelper.GetAudioGroupDescription(CurrentGroupMode, CurrentFilterMode);
                     }
                     else
                     {
                         groupDesp = MediaDataGroupSortHelper.GetGroupDescription(CurrentGroupMode);
                     }
                     mDefaultView.GroupDescriptions.Clear();
                     mDefaultView.GroupDescriptions.Add(groupDesp);
                 }
            }

            // Any exception from the timeline check is swallowed, so loading continues to the
            // pending-scroll step.
            try
            {
                //Note: if this MediaLibraryViewModel is in Preview mode, messy operation would occour anyway
                //Here we just ignore the operations.
                //For example: If Library tab is layouted before Timeline tab. We got:
                //(1).PreviewTimeline changed event;
                //(2).Library.MediaLibraryViewModel Loaded event
                //
                //When we enter the Preview mode, the "isScroolIntoView" issue will imported.
                if (EditingViewSolution.EditViewModel.CurrentTimeline != null && EditingViewSolution.EditViewModel.CurrentTimeline.IsCopyTemplate)
                {
                    return;
                }
            }
            catch (System.Exception)
            {                
            }
            

            // The scroll is queued on the dispatcher so it runs after the container has been laid
            // out.
            if (_needsScroolIntoView)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.ScrollIntoLastImported();
                }));
            }
        }

        /// <summary>
        /// Pending import work is dropped, the auto-scroller is detached, and both containers are
        /// cleared before the base class unloads.
        /// </summary>
        protected override void OnUnLoaded(object sender)
        {
            _needsClearSelected = false;
            _needsScroolIntoView = false;

            if (_autoScroller != null)
            {
                _autoScroller.OffsetChanged -= new EventHandler<OffsetChangedEventArgs>(OnOffsetChanged);
                _autoScroller = null;
            }

            // Assigning null runs InitAutoScroller again, but no new scroller is created because
            // the container for the current mode is then null.
            if (ListViewContainer != null)
            {
                ListViewContainer = null;
            }

            if (ThumbnailViewContainer != null)
            {
                ThumbnailViewContainer = null;
            }

            base.OnUnLoaded(sender);
        }

        /// <summary>
        /// Scrolls the last item of the source collection into view, but only while a scroll is
        /// pending; the flag is cleared only once a container of the right kind was found.
        /// </summary>
        private void ScrollIntoLastImported()
        {
            try
            {
                //Note: if this MediaLibraryViewModel is in Preview mode, messy operation would occour anyway
                //Here we just ignore the operations.
                //For example: If Library tab is layouted before Timeline tab. We got:
                //(1).PreviewTimeline changed event;
                //(2).Library.MediaLibraryViewModel Loaded event
                //
                //When we enter the Preview mode, the "isScroolIntoView" issue will imported.
                if (EditingViewSolution.EditViewModel.CurrentTimeline != null && EditingViewSolution.EditViewModel.CurrentTimeline.IsCopyTemplate)
                {
                    return;
                }
            }
            catch (System.Exception)
            {
               
            }
            

            // Nothing to do unless an import or CollectionAdded set the flag.
            if (!_needsScroolIntoView)
            {
                return;
            }

            if ( this.MediaDataViewModel == null)
            {
                return;
            }

            int count = ChildrenAndGrandChildrenCollection.Count;
            if (count <= 0)
            {
                return;
            }

            if (this.MediaDataViewModel.ViewMode == AssetsViewMode.ListMode)
            {
                DataGrid listView = ListViewContainer as DataGrid;
                if (listView != null)
                {
                    listView.ScrollIntoView(ChildrenAndGrandChildrenCollection[count - 1]);
                }
                else
                {
                    // The list container is not a DataGrid yet, so the flag is kept and OnLoaded
                    // retries after the view loads.
                    _needsScroolIntoView = true;
                    return;
                }
            }
            else
            {
                ItemsControl thumbnailView = ThumbnailViewContainer as ItemsControl;
                if (thumbnailView != null)
                {
                    VirtualizingPanel vp = thumbnailView.FindChildByName("VirtualizingPanel") as VirtualizingPanel;
                    if (vp != null)
                    {
                        // The position comes from the control's Items, which follow the current
                        // sort and filter, and is passed to the grouping panel when grouped or to
                        // the wrap panel when Flat.
                        int index = thumbnailView.Items.IndexOf(ChildrenAndGrandChildrenCollection[count - 1]);
                        if (CurrentGroupMode != GroupMode.Flat)
                        {
                            (vp as VirtualizingGroupingPanel).ScrollIndexIntoView(index);
                        }
                        else
                        {
                             (vp as VirtualizingWrapPanel).ScrollIndexIntoView(index);
                        }
                    }
                }
                else
                {
                    _needsScroolIntoView = true;
                    return;
                }
            }

            _needsScroolIntoView = false;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// When the auto-scroller moves the content, the fixed drag start is mapped into the new
        /// viewport position and the item hit-test is re-run, so the rectangle follows the scrolled
        /// items.
        /// </summary>
        private void OnOffsetChanged(object sender, OffsetChangedEventArgs e)
        {
           _rectSelectAdorner.StartPoint = _autoScroller.TranslatePoint(_rectSelStartPoint);
           UpdateRectSelect();
        }

        /// <summary>
        /// Creates a scroller for the container matching the parent's current view mode and finds
        /// the ScrollContentPresenter used as the drag coordinate space. IsOffsetEqualToItemsSize
        /// is false for the list and true for thumbnails.
        /// </summary>
        private void InitAutoScroller()
        {
            if (this.MediaDataViewModel == null)
            {
                return;
            }

            if (this.MediaDataViewModel.ViewMode == AssetsViewMode.ListMode)
            {
                if (ListViewContainer != null)
                {
                    _scrollContent = ListViewContainer.FindChildByType(typeof(ScrollContentPresenter)) as ScrollContentPresenter;
                    _autoScroller = new AutoScroller(ListViewContainer as ItemsControl);
                    _autoScroller.OffsetChanged += new EventHandler<OffsetChangedEventArgs>(OnOffsetChanged);
                    _autoScroller.IsOffsetEqualToItemsSize = false;
                }
            }
            else
            {
                if (ThumbnailViewContainer != null)
                {
                    _scrollContent = ThumbnailViewContainer.FindChildByType(typeof(ScrollContentPresenter)) as ScrollContentPresenter;
                    _autoScroller = new AutoScroller(ThumbnailViewContainer as ItemsControl);
                    _autoScroller.OffsetChanged += new EventHandler<OffsetChangedEventArgs>(OnOffsetChanged);
                    _autoScroller.IsOffsetEqualToItemsSize = true;
                }
            }
        }

        /// <summary>
        /// Remembers the view that got the press, since BeginRectSelect focuses it and captures the
        /// mouse on it; points are taken relative to the scroll content when it is known.
        /// </summary>
        internal virtual void OnMouseLeftButtonDown(object sender)
        {
            _currentView = sender as FrameworkElement;
            IInputElement relativeTo = _scrollContent != null ? _scrollContent as IInputElement : sender as IInputElement;
            BeginRectSelect(Mouse.GetPosition(relativeTo));
        }

        internal virtual void OnMouseMove(object sender)
        {
            IInputElement relativeTo = _scrollContent != null ? _scrollContent as IInputElement : sender as IInputElement;
            UpdateRectSelect(Mouse.GetPosition(relativeTo));
        }

        internal virtual void OnMouseLeftButtonUp(object sender)
        {
            FinishRectSelect();
            _currentView = null;
        }

        #endregion

        #region Protected Overwrite Methods

        /// <summary>
        /// Keeps the preview in line with the selection. Empty selection clears it; the first
        /// selection shows the added item; removing the previewed item moves it to the last
        /// remaining selection; adding to an existing selection leaves it alone.
        /// </summary>
        protected virtual void OnSelectedItemsChanged(int oldCount, int newCount, AssetViewModel asset)
        {
            // Update Preview when selected items is changed.
            if (AssetPreviewViewModel == null)
            {
                return;
            }

            // no selected item then preview disappear.
            if (newCount <= 0)
            {
                AssetPreviewViewModel.CurrentAsset = null;
            }
            // first selection then show pre on item.
            else if (oldCount <= 0)
            {
                AssetPreviewViewModel.CurrentAsset = asset as IAssetPreviewer;
            }
            else 
            {
                // AssetPreviewViewModel.CurrentAsset can be null when media manager shows first time. 
                // Need to have a check before casting it to AssetViewModel from AssetPreviewViewModel.
                AssetViewModel current = AssetPreviewViewModel.CurrentAsset as AssetViewModel;

                // more than previous selections, remove the preview.
                if (oldCount > newCount)
                {
                    // With A and B selected and A previewed, removing A gives oldCount 2, newCount
                    // 1, and the preview moves to B, the last remaining entry.
                    if (current != null && current == asset)
                    {
                        AssetPreviewViewModel.CurrentAsset = (_selectItems.Count > 0) ? _selectItems[_selectItems.Count - 1] as IAssetPreviewer: null;
                    }
                }
            }
        }

        #endregion

        #region Sorting And Grouping
        /// <summary>
        /// Snapshot of the default view in display order, so items hidden by the filter are
        /// excluded and indexes match what the user sees.
        /// </summary>
        private IList<TreeViewItemViewModel> GetAllChildrenList()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(ChildrenAndGrandChildrenCollection);
            return view.Cast<TreeViewItemViewModel>().ToList<TreeViewItemViewModel>();
        }

        /// <summary>
        /// Loads the persisted sort and group modes for the group's type and resets the filter to
        /// All. Each assignment that changes a value also runs its property-changed callback.
        /// </summary>
        private void InitGroupAndShow()
        {
            if (this.Type == MediaTypes.Video || this.Type == MediaTypes.Picture)
            {
                if (this.Type == MediaTypes.Video)
                {
                    this.CurrentSortMode = this.AssetsConfig.VideoGroupSortMode;
                    this.CurrentGroupMode = this.AssetsConfig.VideoGroupGroupMode;
                    this.CurrentFilterMode = FilterMode.All;
                }
                else
                {
                    this.CurrentSortMode = this.AssetsConfig.PictureGroupSortMode;
                    this.CurrentGroupMode = this.AssetsConfig.PictureGroupGroupMode;
                    this.CurrentFilterMode = FilterMode.All;
                }

                // Both view modes are prepared up front, so switching modes later needs no rebuild
                // while the cache flags stay set.
                UpdateGroup(CurrentGroupMode, AssetsViewMode.ListMode);
                UpdateGroup(CurrentGroupMode, AssetsViewMode.ThumbnailMode);
            }
            else if (this.Type == MediaTypes.Audio)
            {
                this.CurrentSortMode = this.AssetsConfig.AudioGroupSortMode;
                this.CurrentGroupMode = this.AssetsConfig.AudioGroupGroupMode;
                this.CurrentFilterMode = FilterMode.All;

                UpdateAudioGroup(CurrentGroupMode, AssetsViewMode.ListMode);
                UpdateAudioGroup(CurrentGroupMode, AssetsViewMode.ThumbnailMode);
            }
        }
        #endregion Sorting And Grouping

        #region SelectedItems

        /// <summary>
        /// Derives the counts before and after the change from the current count. Replace, Move and
        /// Reset leave asset null, so the preview is not updated for them.
        /// </summary>
        protected void SelectItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int oldCount, newCount;

            oldCount = newCount = _selectItems.Count;
            AssetViewModel asset = null;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems.Count > 0)
                        {
                            asset = e.NewItems[0] as AssetViewModel;
                            // With two items selected, adding one gives newCount 3 and oldCount 3
                            // − 1 = 2; removing one of three gives newCount 2 and oldCount 2 + 1 =
                            // 3.
                            oldCount -= e.NewItems.Count;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems.Count > 0)
                        {
                            asset = e.OldItems[0] as AssetViewModel;
                            oldCount += e.OldItems.Count;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    break;
            }

            // Only the first added or removed item is passed on; the helpers here change one item
            // per notification.
            if (asset != null)
            {
                OnSelectedItemsChanged(oldCount, newCount, asset);
            }
        }

        /// <summary>
        /// Selects every item currently visible in the view, in display order, including subclips
        /// in the flat list; filtered-out items are not selected.
        /// </summary>
        internal void SelectAllItems()
        {
            foreach (AssetViewModel assetVM in CollectionViewSource.GetDefaultView(ChildrenAndGrandChildrenCollection).Cast<TreeViewItemViewModel>().ToList<TreeViewItemViewModel>())
            {
                if (!assetVM.IsSelected)
                {
                    AddSelectedItem(assetVM);
                }
            }
        }

        /// <summary>
        /// Reloads picture metadata on a worker thread, then regroups on the UI thread. The worker
        /// is started before the modal dialog opens, and ShowDialog blocks until the completion
        /// handler closes the dialog.
        /// </summary>
        internal void RefreshItems()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(GetInfoFromDB_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(GetInfoFromDB_RunWorkerCompleted);
            bw.RunWorkerAsync();

            // show progress dialog to wait for very crowded picture assets to  complete retrieve all picture assets from database
            //prepare the event view model
            if (_progressDialog == null)
            {
                // Indeterminate and not cancellable; a new dialog is created only when none is
                // open.
                _progressViewModel = new ProgressEventViewModel<int>(0, 100) { IsCancelEnabled = false, IsIndeterminate = true };
                _progressDialog = new ProgressDlg(null);
                _progressDialog.DataContext = _progressViewModel;
                _progressDialog.IsFinished = false;
                _progressDialog.ShowDialog();
            }
        }
 
        /// <summary>
        /// Range selection between two items; it does nothing if either item is not in the visible
        /// list, e.g. after the filter has hidden it.
        /// </summary>
        private void AddSelectedItems(AssetViewModel frist, AssetViewModel last)
        {
            IList<TreeViewItemViewModel> allChildren = this.GetAllChildrenList();
            if (!allChildren.Contains(frist) || !allChildren.Contains(last))
            {
                return;
            }

            this.AddSelectedItems(allChildren.IndexOf(frist), allChildren.IndexOf(last));
        }

        /// <summary>
        /// Indexes are positions in the visible list, and the range is inclusive in either
        /// direction: an anchor of 5 and a target of 2 select items 2 through 5.
        /// </summary>
        private void AddSelectedItems(int firstIndex, int lastIndex)
        {
            if (firstIndex < 0 || lastIndex < 0)
            {
                return;
            }

            IList<TreeViewItemViewModel> allChildren = this.GetAllChildrenList();

            // Indexes past the end are pulled back to the last item; with 10 items, an index of 14
            // becomes 9.
            firstIndex = Math.Min(firstIndex, allChildren.Count - 1);
            lastIndex = Math.Min(lastIndex, allChildren.Count - 1);

            int beg = Math.Min(firstIndex, lastIndex);
            int end = Math.Max(firstIndex, lastIndex);

            for (int index = beg; index <= end; index++)
            {
                AddSelectedItem(allChildren[index] as AssetViewModel);
            }
        }

        /// <summary>
        /// Queued on the dispatcher: the dialog is closed and thumbnail grouping rebuilt. The
        /// handlers are then detached from the worker.
        /// </summary>
        private void GetInfoFromDB_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => 
            {
                CloseProgressDialog();
                _isThumbnailGroupUpdated = false;
                this.UpdateGroup(mCurrentGroupingMode, mCurrentAssetsViewMode);
            }));

            BackgroundWorker bw = sender as BackgroundWorker;
            if (bw != null)
            {
                bw.DoWork -= new DoWorkEventHandler(GetInfoFromDB_DoWork);
                bw.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(GetInfoFromDB_RunWorkerCompleted);
            }
        }

        /// <summary>
        /// Runs off the UI thread. Metadata is refreshed only for pictures that are not CreateBy
        /// items; a failure on one picture is logged and the loop goes on with the next.
        /// </summary>
        private void GetInfoFromDB_DoWork(object sender, DoWorkEventArgs e)
        {
            foreach (AssetViewModel asset in ChildrenAndGrandChildrenCollection)
            {
                if (asset is PictureFileViewModel)
                {
                    PictureFileViewModel pictureFileViewModel = asset as PictureFileViewModel;
                    if (!pictureFileViewModel.CreateByAITag && !pictureFileViewModel.CreateByFace && !pictureFileViewModel.CreateByPlace)
                    {
                        try
                        {
                            UpdatePictureMetadataInfo(pictureFileViewModel);
                        }
                        catch( Exception innerException)
                        {
                            NVLogger.Trace("Failed on UpdatePictureMetadataInfo, ex is " + innerException.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the dialog finished before closing it; the fields are nulled whether or not a
        /// dialog was open.
        /// </summary>
        private void CloseProgressDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.IsFinished = true;
                _progressDialog.Close();
            }
            _progressDialog = null;
            _progressViewModel = null;
        }  

        /// <summary>
        /// Works on the tree rather than the flat list: each selected direct child is deselected,
        /// and the subclips are checked only for AV files whose subclips are expanded.
        /// </summary>
        internal void UnSelectAllItems()
        {
            foreach (AssetViewModel assetVM in Children)
            {
                if (assetVM.IsSelected)
                {
                    RemoveSelectedItem(assetVM);
                }
                
                if (assetVM is AVFileViewModel && (assetVM as AVFileViewModel).IsSubClipExpanded)
                {
                    foreach (SubClipViewModel vm in assetVM.Children)
                    {
                        if (vm.IsSelected)
                        {
                            RemoveSelectedItem(vm);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the range from the latest selected item to assetVM, optionally after dropping
        /// the old selection; with no latest item, only assetVM is added.
        /// </summary>
        public void ShiftSelectItem(Boolean clearOthers, AssetViewModel assetVM)
        {
            if (assetVM == null)
            {
                return;
            }

            if (clearOthers)
            {
                ClearSelectedItems();
            }

            if (LatestSelectedItem == null)
            {
                AddSelectedItem(assetVM);
            }
            else
            {
                AddSelectedItems(LatestSelectedItem, assetVM);
            }
        }
        #endregion Selected Items

        #region Rect Select
        /// <summary>
        /// Starts a rubber-band drag only when the press is on empty space. It clears the
        /// selection, enables auto-scrolling, adds the rectangle adorner and captures the mouse on
        /// the current view.
        /// </summary>
        private Boolean BeginRectSelect(Point startPoint)
        {
            if (IsMouseOnSpaceArea())
            {
                try
                {
                    //Note: if this MediaLibraryViewModel is in Preview mode, messy operation would occour anyway
                    //Here we just ignore the operations.
                    //For example: If Library tab is layouted before Timeline tab. We got:
                    //(1).PreviewTimeline changed event;
                    //(2).Library.MediaLibraryViewModel Loaded event
                    //
                    //When we enter the Preview mode, the "isScroolIntoView" issue will imported.
                    if (EditingViewSolution.EditViewModel.CurrentTimeline != null && EditingViewSolution.EditViewModel.CurrentTimeline.IsCopyTemplate)
                    {
                        return false;
                    }
                }
                catch (System.Exception)
                {

                }

                // A drag selection replaces the existing one; items are added back as the
                // rectangle covers them.
                ClearSelectedItems();

                if (_autoScroller != null)
                {
                    _autoScroller.IsEnabled = true;
                }

                _isRectSelecting = true;

                if (_scrollContent != null)
                {
                    _rectSelectAdorner = new RectangleSelectAdorner(_scrollContent);
                    _scrollContent.AdornerLayer.Add(_rectSelectAdorner);

                    _rectSelectAdorner.StartPoint = startPoint;
                    _rectSelectAdorner.EndPoint = startPoint;
                    _rectSelStartPoint = startPoint;
                }

                // Capture keeps move and release events coming when the pointer leaves the view;
                // the handler ends the drag if capture is lost.
                _currentView.Focus();
                _currentView.CaptureMouse();

                _currentView.IsMouseCapturedChanged += new DependencyPropertyChangedEventHandler(View_IsMouseCapturedChanged);

                return true;
            }

            return false;
        }

        /// <summary>
        /// If some situation occour(Such as dragging mouse to second monitor),
        /// IsMouseCapturedChanged would receive "false" value.
        /// </summary>
        void View_IsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Losing capture in the middle of a drag ends it, which removes the adorner and stops
            // auto-scrolling.
            if (_isRectSelecting)
            {
                if ((bool)e.NewValue == false)
                {
                    this.FinishRectSelect();
                }
            }
        }

        /// <summary>
        /// Updates the rectangle for a move. The auto-scroller sees the unclamped point first, so
        /// dragging past an edge can scroll; the point is then kept inside the panel bounds.
        /// </summary>
        private Boolean UpdateRectSelect(Point point)
        {
            if (_isRectSelecting)
            {
                if (_scrollContent == null || _rectSelectAdorner == null)
                {
                    return false;
                }

                FrameworkElement panel;

                AssetsViewMode viewMode = this.FindParent<MediaDataViewModel>().ViewMode;
                if (viewMode == AssetsViewMode.ThumbnailMode || viewMode == AssetsViewMode.SmallThumbnailMode)
                {
                    panel = _currentView.FindChildByName("assetContent");
                }
                else if (viewMode == AssetsViewMode.ListMode)
                {
                    panel = _currentView;
                }
                else
                {
                    return false;
                }

                _autoScroller.Update(point);
                // Clamps to the panel: in a 400 by 300 panel, (-20, 350) becomes (0, 300).
                point.X = Math.Min(panel.ActualWidth, Math.Max(0, point.X));
                point.Y = Math.Min(panel.ActualHeight, Math.Max(0, point.Y));
                // The start point is re-translated on each move because auto-scrolling may have
                // shifted the content since the press.
                _rectSelectAdorner.StartPoint = _autoScroller.TranslatePoint(_rectSelStartPoint);
                _rectSelectAdorner.EndPoint = point;

                UpdateRectSelect();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Hit-tests each visible item against the rectangle and adds or removes it so the
        /// selection matches exactly what is covered. Rect accepts the two corners in any order, so
        /// dragging up or left works too.
        /// </summary>
        private Boolean UpdateRectSelect()
        {
            foreach (TreeViewItemViewModel Item in CollectionViewSource.GetDefaultView(ChildrenAndGrandChildrenCollection).Cast<TreeViewItemViewModel>().ToList<TreeViewItemViewModel>())
            {
                MediaAssetViewModel assetVM = Item as MediaAssetViewModel;
                // Items without a realized view, or whose view is bound to another item by
                // virtualization, are skipped and keep their current state.
                if (assetVM == null || assetVM.View == null || assetVM.View.DataContext != assetVM)
                {
                    continue;
                }

                if (assetVM.IsOverlayWithIn(_scrollContent, new Rect(_rectSelectAdorner.StartPoint, _rectSelectAdorner.EndPoint)))
                {
                    if (assetVM.IsSelected == false)
                    {
                        AddSelectedItem(assetVM);
                    }
                }
                else  if (assetVM.IsSelected)
                {
                    RemoveSelectedItem(assetVM);
                }
            }

            return true;
        }

        /// <summary>
        /// Ends the drag. The flag is cleared and the capture handler removed before the capture is
        /// released, so releasing does not re-enter this method through
        /// View_IsMouseCapturedChanged.
        /// </summary>
        private Boolean FinishRectSelect()
        {
            if (_isRectSelecting)
            {
                if (_autoScroller != null)
                {
                    _autoScroller.IsEnabled = false;
                }

                if (_scrollContent != null && _rectSelectAdorner != null)
                {
                    _rectSelectAdorner.IsEnabled = false;
                    _scrollContent.AdornerLayer.Remove(_rectSelectAdorner);
                }

                _isRectSelecting = false;

                _currentView.IsMouseCapturedChanged -= new DependencyPropertyChangedEventHandler(View_IsMouseCapturedChanged);

                if (_currentView.IsMouseCaptured)
                {
                    _currentView.ReleaseMouseCapture();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// In list mode any press may start a drag. In thumbnail modes the pointer must be strictly
        /// inside the asset content panel and not over any visible item.
        /// </summary>
        private Boolean IsMouseOnSpaceArea()
        {
            AssetsViewMode viewMode = this.FindParent<MediaDataViewModel>().ViewMode;
            if (viewMode == AssetsViewMode.ListMode)
            {
                return true;
            }

            FrameworkElement panel;
            if (viewMode == AssetsViewMode.ThumbnailMode
                || viewMode == AssetsViewMode.SmallThumbnailMode)
            {
                panel = _currentView.FindChildByName("assetContent");
            }
            else
            {
                return false;
            }

            Point point = Mouse.GetPosition(panel);
            // Points on or outside the edge count as outside; a point at X = 0 is rejected.
            if (point.X <= 0 || point.X >= panel.ActualWidth
                || point.Y <= 0 || point.Y >= panel.ActualHeight)
            {
                return false;
            }

            foreach (TreeViewItemViewModel Item in CollectionViewSource.GetDefaultView(ChildrenAndGrandChildrenCollection).Cast<TreeViewItemViewModel>().ToList<TreeViewItemViewModel>())
            {
                MediaAssetViewModel assetVM = Item as MediaAssetViewModel;
                if (assetVM != null && assetVM.IsMouseOver)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion // Rect Select

        #region Direction Select
        /// <summary>
        /// Returns 0 when nothing is selected; otherwise the latest item's index in the visible
        /// list, which is -1 if the filter hides it.
        /// </summary>
        public int GetLastestFocusedItemIndex()
        {
            IList<TreeViewItemViewModel> allChildren = this.GetAllChildrenList();
            if (allChildren == null)
            {
                return 0;
            }

            if (_selectItems.Count == 0 || LatestSelectedItem == null)
            {
                return 0;
            }

            return allChildren.IndexOf(LatestSelectedItem);
        }

        /// <summary>
        /// With no modifier the target becomes the only selection; with Shift the selection becomes
        /// the range from the anchor to the target; with other modifiers it is left unchanged. In
        /// every case the target becomes the latest item and gets focus.
        /// </summary>
        public void SelectByDirectionKey(int targetFocusedIndex)
        {
            if (targetFocusedIndex < 0)
            {
                return;
            }

            IList<TreeViewItemViewModel> allChildren = this.GetAllChildrenList();
            if(allChildren == null)
            {
                return;
            }

            ModifierKeys modifiers = Keyboard.Modifiers;
            // The test is for exact equality, so Ctrl+Shift falls into neither branch.
            if (modifiers == ModifierKeys.None)
            {
                ClearSelectedItems();
                AddSelectedItem(allChildren[targetFocusedIndex] as AssetViewModel);
            }
            else if (modifiers == ModifierKeys.Shift)
            {
                this.ClearSelectedItems();
                this.AddSelectedItems(ExtendedSelectionAnchorIndex, targetFocusedIndex);
            }
          
            // Under Shift the setter does not move the anchor, so further Shift presses keep
            // extending from the same start.
            LatestSelectedItem = allChildren[targetFocusedIndex] as AssetViewModel;
            // Update focus
            if (LatestSelectedItem.View != null)
            {
                LatestSelectedItem.View.Focus();
            }
        }
        #endregion

        #region Children Handle

        /// <summary>
        /// Inserts the child at the flat position index and its existing subclips right after it,
        /// then listens for later subclip changes.
        /// </summary>
        protected void AddChild(int index, TreeViewItemViewModel child)
        {
            if (child == null)
            {
                return;
            }

            _childrenAndGrandChildren.Insert(index, child);

            if (child.Children != null && child.Children.Count > 0)
            {
                foreach (TreeViewItemViewModel GrandChild in child.Children)
                {
                    AddGrandChild(++index, GrandChild);
                }
            }

            // Each direct child is watched here; RemoveChild and Dispose detach the same handler.
            child.Children.CollectionChanged +=  new NotifyCollectionChangedEventHandler(GrandChildren_CollectionChanged);
        }

        /// <summary>
        /// Does not subscribe to anything, since subclips have no children of their own in the flat
        /// list.
        /// </summary>
        protected void AddGrandChild(int index, TreeViewItemViewModel grandChild)
        {
            if (grandChild == null)
            {
                return;
            }

            _childrenAndGrandChildren.Insert(index, grandChild);
        }

        /// <summary>
        /// Removes the subclips first and then the child, and stops listening to the child's
        /// collection.
        /// </summary>
        protected void RemoveChild(TreeViewItemViewModel  child)
        {
            foreach (TreeViewItemViewModel vm in child.Children)
            {
                _childrenAndGrandChildren.Remove(vm);
            }
            _childrenAndGrandChildren.Remove(child);
            child.Children.CollectionChanged -= new NotifyCollectionChangedEventHandler(GrandChildren_CollectionChanged);
        }

        protected void RemoveGrandChild(TreeViewItemViewModel grandChild)
        {
            _childrenAndGrandChildren.Remove(grandChild);
        }

        /// <summary>
        /// Handle group items difference...
        /// </summary>
        protected void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are mirrored, and each uses only the first item of the
            // notification.
            NotifyCollectionChangedAction action = e.Action;

            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems.Count > 0)
                        {
                            // The flat index is the sum of one slot per earlier child plus its
                            // subclips: with A (2 subclips) and B (none) before the insert point
                            // 2, count is 1 + 2 + 1 + 0 = 4.
                            int index = e.NewStartingIndex;
                            int count = 0;
                            for (int i = 0; i < index; ++i)
                            {
                                count++;
                                TreeViewItemViewModel item = base.Children[i];
                                if (item != null && item.Children != null)
                                {
                                    count += item.Children.Count;
                                }
                            }

                            this.AddChild(count, e.NewItems[0] as TreeViewItemViewModel);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems.Count > 0)
                        {
                            // Removing also drops that child's subclips from the flat list.
                            this.RemoveChild(e.OldItems[0] as TreeViewItemViewModel);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// During an asset import, each added asset is selected. The first one also clears the old
        /// selection (once per import) and arms the scroll to the newest item.
        /// </summary>
        protected override void CollectionAdded(AssetViewModel viewModel)
        {
            if (this.MediaDataViewModel != null && this.MediaDataViewModel.IsAddingAssets)
            {
                if (_needsClearSelected)
                {
                    _needsClearSelected = false;
                    _needsScroolIntoView = true;

                    this.ClearSelectedItems();
                    if (this.MediaDataViewModel.ViewMode == AssetsViewMode.ListMode)
                    {
                        DataGrid listView = ListViewContainer as DataGrid;
                        if (listView != null)
                        {
                            listView.SelectedItem = null;
                        }
                    }
                }
                this.AddSelectedItem(viewModel);
            }
        }

        /// <summary>
        /// Mirrors subclip adds and removes into the flat list and clears both cache flags so the
        /// next update rebuilds grouping and filtering.
        /// </summary>
        protected void GrandChildren_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedAction action = e.Action;

            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems.Count > 0)
                        {
                            int index = e.NewStartingIndex;
                            TreeViewItemViewModel GrandChild = e.NewItems[0] as TreeViewItemViewModel;
                            if (GrandChild != null)
                            {
                                // A subclip's flat position is after its parent plus its index
                                // among siblings: parent at 4 and new subclip at index 0 gives 5.
                                // If the parent is not in the flat list, nothing is inserted.
                                int ParentIndex = _childrenAndGrandChildren.IndexOf(GrandChild.Parent);
                                if (ParentIndex >= 0)
                                {
                                    this.AddGrandChild(ParentIndex + index + 1, GrandChild);
                                }
                            }
                        }


                        // The flags are cleared even when nothing was inserted, so the next update
                        // still rebuilds.
                        _isListViewGroupUpdated = _isThumbnailGroupUpdated = false;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        if (e.OldItems.Count > 0)
                        {
                            this.RemoveGrandChild(e.OldItems[0] as TreeViewItemViewModel);
                        }

                        _isListViewGroupUpdated = _isThumbnailGroupUpdated = false;
                    }
                    break;
            }
        }

        #endregion Children Handle

        #region Filter, Group And Sort
        /// <summary>
        /// Audio counterpart of UpdateThumbnailViewGroup. Grouping and sorting come from the
        /// current mode and filter, and the audio helper is given the filter mode as well.
        /// </summary>
        private void UpdateAduioThumbnailViewGroup(GroupMode groupingMode)
        {
            if (_isThumbnailGroupUpdated)
            {
                return;
            }

            ICollectionView mDefaultView = CollectionViewSource.GetDefaultView(ChildrenAndGrandChildrenCollection);
            if (mDefaultView != null)
            {
                mDefaultView.GroupDescriptions.Clear();
                // Setting the filter to null and back installs the predicate anew, so the view
                // re-evaluates every item against the current filter mode.
                mDefaultView.Filter = null;
    
                mDefaultView.Filter = new Predicate<object>(IsAduioItemVisible);
            }
            if (CurrentGroupMode != GroupMode.Flat)
            {
                GroupDescription groupDesp = MediaDataGroupSortHelper.GetAudioGroupDescription(CurrentGroupMode, CurrentFilterMode);
                mDefaultView.GroupDescriptions.Add(groupDesp);
            }

           MediaDataGroupSortHelper.SetAudioSortDescription(ref mDefaultView, CurrentFilterMode, CurrentGroupMode, CurrentGroupbyDirection, CurrentSortMode, CurrentSortbyDirection);

            _isThumbnailGroupUpdated = true;
        }

        /// <summary>
        /// Rebuilds thumbnail grouping only when the cache flag is cleared: it resets groups,
        /// re-installs the filter, adds a group description unless Flat, applies sorting, and then
        /// sets the flag.
        /// </summary>
        private void UpdateThumbnailViewGroup(GroupMode groupingMode)
        {
            if (_isThumbnailGroupUpdated)
            {
                return;
            }

            ICollectionView mDefaultView = CollectionViewSource.GetDefaultView(ChildrenAndGrandChildrenCollection);
            if (mDefaultView != null)
            {
                mDefaultView.GroupDescriptions.Clear();
                mDefaultView.Filter = null;

                mDefaultView.Filter = new Predicate<object>(IsItemVisible);
            }
            if (CurrentGroupMode != GroupMode.Flat)
            {
                GroupDescription groupDesp = MediaDataGroupSortHelper.GetGroupDescription(CurrentGroupMode);
                mDefaultView.GroupDescriptions.Add(groupDesp);
            }

            MediaDataGroupSortHelper.SetSortDescription(ref mDefaultView, CurrentGroupMode, CurrentGroupbyDirection, CurrentSortMode, CurrentSortbyDirection);
            _isThumbnailGroupUpdated = true;
        }

        /// <summary>
        /// List mode keeps whatever group descriptions are on the view; only the filter and, when a
        /// column direction is set, the custom column sort are applied.
        /// </summary>
        private void UpdateListViewGroup(GroupMode groupingMode)
        {
            if (_isListViewGroupUpdated)
            {
                return;
            }

            ICollectionView mDefaultView = CollectionViewSource.GetDefaultView(ChildrenAndGrandChildrenCollection);
            if (mDefaultView != null)
            {
                mDefaultView.Filter = null;
            }

            ListCollectionView listView = mDefaultView as ListCollectionView;
            if (listView != null)
            {
                if (this.SelectedColumnSortDirection != null)
                {
                    // Uses CustomSort on the ListCollectionView when the default view is one;
                    // otherwise no column sort is applied.
                    listView.CustomSort = MediaDataGroupSortHelper.GetListColumnSortDescription(this.SelectedColumnName, this.SelectedColumnSortDirection);
                }
            }

            // Groups with any Audio or MyMusic bit use the audio filter, which also knows the
            // MyMusic and Sample modes.
            if ((this.Type & (MediaTypes.Audio | MediaTypes.MyMusic)) != 0)
            {
                mDefaultView.Filter = new Predicate<object>(IsAduioItemVisible);
            }
            else
            {
                mDefaultView.Filter = new Predicate<object>(IsItemVisible);
            }

            _isListViewGroupUpdated = true;
        }

        /// <summary>
        /// Filter predicate for non-audio items; All and any mode not listed show every item.
        /// </summary>
        private Boolean IsItemVisible(object obj)
        {
            IFilterItems item = obj as IFilterItems;

            switch(CurrentFilterMode)
            {
                case FilterMode.AddedWithinWeek:
                {
                    return item.FilterLastImported;
                }
                case FilterMode.WasUsed:
                {
                    return item.FilterUsed;
                }
                 case FilterMode.NotUsed:
                {
                    return !item.FilterUsed;
                }
                 case FilterMode.FavoritesOnly:
                {
                    return item.FilterFavorite;
                }
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Filter predicate for audio items; as above, modes not listed show every item.
        /// </summary>
        private Boolean IsAduioItemVisible(object obj)
        {
            IAudioFilterItems item = obj as IAudioFilterItems;
            FilterMode fillterMode = CurrentFilterMode;
            switch (fillterMode)
            {
                case FilterMode.AddedWithinWeek:
                {
                    return item.FilterAudioLastImported;
                }
                case FilterMode.WasUsed:
                {
                    return item.FilterAudioUsed;
                }
                case FilterMode.NotUsed:
                {
                    return !item.FilterAudioUsed;
                }
                case FilterMode.FavoritesOnly:
                {
                    return item.FilterAudioFavorite;
                }
                case FilterMode.MyMusic:
                {
                    return item.FilterAudioMyMusic;
                }
                case FilterMode.Sample:
                {
                   return item.FilterAudioSampleMusic;
                }
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Audio regrouping for one view mode; both thumbnail sizes share the same path.
        /// </summary>
        internal void UpdateAudioGroup(GroupMode groupingMode, AssetsViewMode viewingMode)
        {
            switch(viewingMode)
            {
                case AssetsViewMode.ThumbnailMode:
                case AssetsViewMode.SmallThumbnailMode:
                    {
                        UpdateAduioThumbnailViewGroup(groupingMode);
                    }
                    break;
                case AssetsViewMode.ListMode:
                    {
                        UpdateListViewGroup(groupingMode);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Calls UpdateGroupInfo first, then rebuilds the view for the given mode, subject to that
        /// mode's cache flag.
        /// </summary>
        internal void UpdateGroup(GroupMode groupingMode, AssetsViewMode viewingMode)
        {
            UpdateGroupInfo(groupingMode, viewingMode);

            switch (viewingMode)
            {
                case AssetsViewMode.ThumbnailMode:
                case AssetsViewMode.SmallThumbnailMode:
                    UpdateThumbnailViewGroup(groupingMode);
                    break;
                case AssetsViewMode.ListMode:
                    UpdateListViewGroup(groupingMode);
                    break;
                default:
                    break;
            }
        }
        #endregion // Filter, Group And Sort

        #region IDirectionKeySelector

        /// <summary>
        /// Start index for Shift range selection; a negative stored value, including the initial
        /// -1, reads as 0.
        /// </summary>
        public int ExtendedSelectionAnchorIndex
        {
            get
            {
                if (_extendedSelectionAnchorIndex < 0)
                {
                    return 0;
                }
                return _extendedSelectionAnchorIndex;
            }
            set
            {
                _extendedSelectionAnchorIndex = value;
            }
        }
        /// <summary>
        /// -1 until LatestSelectedItem is first set without Shift.
        /// </summary>
        private int _extendedSelectionAnchorIndex = -1;
        #endregion

        #region Dispose
        /// <summary>
        /// Detaches the handlers this class added, disposes the children and the preview, and
        /// empties both the direct and the flattened child lists before the base class disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_selectItems != null)
                {
                    (_selectItems as ObservableCollection<AssetViewModel>).CollectionChanged -= new NotifyCollectionChangedEventHandler(SelectItems_CollectionChanged);
                }
                if ((this.Type & SupportSubClipTypes) != MediaTypes.None)
                {
                    base.Children.CollectionChanged -= Children_CollectionChanged;
                }

                (_model.ReadOnlyAssets as INotifyCollectionChanged).CollectionChanged -= new NotifyCollectionChangedEventHandler(GroupViewModel_CollectionChanged);

                if (base.Children != null)
                {
                    foreach (AssetViewModel avm in base.Children)
                    {
                        if (avm != null )
                        {
                            avm.Dispose();
                        }
                    }
                    base.Children.Clear();
                }

                if (_assetPreviewViewModel != null)
                {
                    _assetPreviewViewModel.Dispose();
                    _assetPreviewViewModel = null;
                }

                // Each flat entry has the subclip handler removed before disposal; for subclip
                // entries that handler was never attached, and removing it has no effect.
                if (_childrenAndGrandChildren != null)
                {
                    foreach (TreeViewItemViewModel avm in _childrenAndGrandChildren)
                    {
                        avm.Children.CollectionChanged -= new NotifyCollectionChangedEventHandler(GrandChildren_CollectionChanged);
                        avm.Dispose();
                    }
                    _childrenAndGrandChildren.Clear();
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
