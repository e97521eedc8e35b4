/*
 * Presents one clip of an expandable track as a bindable thumbnail item, relaying the wrapped
 * VisualItem's property changes and deriving flags such as theme membership and trim permission
 * from it. OnLoaded caches the view and its "VideoGrid" element and hooks the mouse handlers that
 * drive selection, while OnUnloaded unhooks them and clears both references. The drag handlers and
 * UpdateHighlightBorder read those cached elements, so they depend on OnLoaded having run first. A
 * drag starts from the parent track's current selection. OnDragEnter records what is being dragged
 * and whether a drop is allowed, OnDragOver and OnDrop read that state, and OnDragLeave or a
 * successful drop resets it.
 */
namespace SelleVan.EditingUI
{
    using SelleVan.Assets.Interface;
    using SelleVan.Common;
    using SelleVan.Editing;
    using SelleVan.Movie.Interface;
    using SelleVan.NVResources;
    using SelleVan.Utilities.UndoRedo;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Acts both as a drop target and as a drag source for reordering items inside its parent
    /// ExpandPanelViewModel. Items that belong to a movie theme refuse drops and never start a
    /// drag.
    /// </summary>
    public class ExpandItemViewModel : TreeViewItemViewModel, IDragDropHandler, IDragBeginHandler
    {
        /// <summary>
        /// Backing field for DataModel; the getters below read it directly, not through the virtual
        /// DataModel property.
        /// </summary>
        protected VisualItem _model;

        /// <summary>
        /// Start with the landscape heights; the constructor resets both for the actual screen
        /// orientation.
        /// </summary>
        private int _imageHeight = (int)EasyModeConstant.THUMBAIL_HEIGHT;
        private int _insertLineHeight = (int)EasyModeConstant.INSERTLINE_HEIGHT;

        private FrameworkElement _view, _videoBorder;
        /// <summary>
        /// Set when a plain left press lands on an already selected item, so that the next release
        /// without Ctrl or Shift reduces the selection to this item. Between press and release the
        /// multi-selection is still in place for OnDragBegin to read.
        /// </summary>
        private bool _removeOtherSelectors;
        /// <summary>
        /// _isValidDropObjects and _isAllowDrop are decided in OnDragEnter and consulted by
        /// OnDragOver and OnDrop.
        /// </summary>
        private bool _isSelected, _isAllowDrop, _isValidDropObjects;

        /// <summary>
        /// SourceDrop means the pointer is over a member of the contiguous block being dragged; in
        /// that case no insert line is shown and the drop is ignored.
        /// </summary>
        private DragStatus _dragStatus = DragStatus.ValidDrop;
        /// <summary>
        /// The dragged items, held from OnDragEnter until OnDragLeave or OnDrop clears the field.
        /// </summary>
        private List<ExpandItemViewModel> _moveItems;

        /// <summary>
        /// Both insert-line flags are dependency properties with a default of false; OnDragOver
        /// turns on at most one of them.
        /// </summary>
        public static readonly DependencyProperty IsExpandFrontInsertLineVisibleProperty =
           DependencyProperty.Register("IsExpandFrontInsertLineVisible", typeof(Boolean), typeof(ExpandItemViewModel), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsExpandBehindInsertLineVisibleProperty =
          DependencyProperty.Register("IsExpandBehindInsertLineVisible", typeof(Boolean), typeof(ExpandItemViewModel), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// A null item leaves DataModel unset and subscribes to nothing, and Dispose then skips the
        /// unsubscription.
        /// </summary>
        public ExpandItemViewModel(VisualItem item, TreeViewItemViewModel parent, ScreenViewType screenType)
            : base(parent)
        {
            if (item != null)
            {
                DataModel = item;
                // Dispose removes this handler again; a new delegate on the same target and method
                // is equal, so the removal matches.
                DataModel.PropertyChanged += new PropertyChangedEventHandler(Model_PropertyChanged);
            }

            UpdateUIElementHeight(screenType);
        }

        #region property
        public string Name
        {
            get { return _model.Name; }
        }

        public int ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                if (_imageHeight != value)
                {
                    _imageHeight = value;
                    OnPropertyChanged("ImageHeight");
                }
            }
        }

        public int InsertLineHeight
        {
            get { return _insertLineHeight; }
            set
            {
                if (_insertLineHeight != value)
                {
                    _insertLineHeight = value;
                    OnPropertyChanged("InsertLineHeight");
                }
            }
        }

        public virtual VisualItem DataModel
        {
            get { return _model; }
            set { _model = value; }
        }

        public ExpandPanelViewModel ParentTrack
        {
            get { return Parent as ExpandPanelViewModel; }
        }

        /// <summary>
        /// Video track items supply their own loaded first frame, any other model its
        /// ThumbnailSource; the result is null when there is no model.
        /// </summary>
        public FrameSource FirstFrame
        {
            get
            {
                if (_model != null)
                {
                    IVideoTrackItem videoTrackItem = _model as IVideoTrackItem;
                    if (videoTrackItem != null)
                        return videoTrackItem.FirstFrame;
                    else
                        return _model.ThumbnailSource;
                }

                return null;
            }
        }

        /// <summary>
        /// True only for non-theme video, image or audio items whose Duration is above 1; an item
        /// with Duration 1 cannot be trimmed.
        /// </summary>
        public bool IsAllowTrim
        {
            get
            {
                if (this.IsMovieTheme == false)
                {
                    if (_model != null && _model.Duration > 1)
                    {
                        if (_model is VideoItem || _model is ImageItem || _model is AudioItem)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// An item counts as theme content only when its group type is MovieTheme and it has a
        /// non-empty group id.
        /// </summary>
        public bool IsMovieTheme
        {
            get { return (_model != null && _model.GroupType == ItemGroupType.MovieTheme && _model.GroupID != Guid.Empty); }
        }

        public long StartTime
        {
            get
            {
                if (_model != null)
                    return _model.StartTime;

                return 0;
            }

            set
            {
                if (_model != null)
                    _model.StartTime = value;
            }
        }

        public long Duration
        {
            get
            {
                if (_model != null)
                    return _model.Duration;

                return 0;
            }

            set
            {
                if (_model != null)
                    _model.Duration = value;
            }
        }

        /// <summary>
        /// Setting the value on a theme item also sets it on every theme sibling. The recursion
        /// ends because a sibling whose value already matches does nothing, so with theme items A,
        /// B and C, selecting A sets B, B's loop sets C, and the later visits change nothing.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");

                    if (this.IsMovieTheme == true)
                    {
                        foreach (ExpandItemViewModel item in this.ParentTrack.Children)
                        {
                            if (item.IsMovieTheme == true)
                                item.IsSelected = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search in the parent's children; -1 when this item is not among them.
        /// </summary>
        public int Index
        {
            get { return this.ParentTrack.Children.IndexOf(this); }
        }

        public History History
        {
            get { return EditingViewSolution.Current.History; }
        }

        public bool IsVideoItem
        {
            get { return this.DataModel.AssetType == AssetType.Video; }
        }

        public bool IsCompositeItem
        {
            get { return (int)this.DataModel.AssetType == (int)AssetType.CompositeAsset; }
        }

        public bool IsEasyMode
        {
            get { return EditingViewSolution.CurrentMovieMode == MovieMode.EasyMode; }
        }

        /// <summary>
        /// Builds a new list on every read, so the menu reflects the item's current type and theme
        /// state.
        /// </summary>
        public List<MenuItemSource> MenuActions
        {
            get
            {
                return this.ConstructMenu();
            }
        }

        public bool IsExpandFrontInsertLineVisible
        {
            get
            {
                return (bool)GetValue(IsExpandFrontInsertLineVisibleProperty);
            }
            set
            {
                SetValue(IsExpandFrontInsertLineVisibleProperty, value);
            }
        }

        public bool IsExpandBehindInsertLineVisible
        {
            get
            {
                return (bool)GetValue(IsExpandBehindInsertLineVisibleProperty);
            }
            set
            {
                SetValue(IsExpandBehindInsertLineVisibleProperty, value);
            }
        }

        #endregion

        #region command
        /// <summary>
        /// Each command getter returns a new DelegateCommand instance on every read.
        /// </summary>
        public ICommand ILoadedCommand
        {
            get { return new DelegateCommand<object>(new Action<object>(OnLoaded)); }
        }

        public ICommand IUnLoadedCommand
        {
            get { return new DelegateCommand<object>(new Action<object>(OnUnloaded)); }
        }

        /// <summary>
        /// Runs the double-click handler, and can execute only while at most one item of the track
        /// is selected.
        /// </summary>
        public ICommand IVideoPreTrimCommand
        {
            get
            {
                return new DelegateCommand<object>(
                        (param) => { OnMouseDoubleClicked(param); },
                        (param) => { return CanOpenPreTrim(param); });
            }
        }

        public ICommand IDeleteItemsCommand
        {
            get { return new DelegateCommand<object>((param) => { this.DeleteItems(param); }); }
        }
        #endregion

        /// <summary>
        /// The thumbnail width is the track's thumbnail width minus the left and right margins, and
        /// the height follows the orientation; afterwards the bound heights are updated to match.
        /// </summary>
        public void UpdateThumbnail(ScreenViewType type)
        {
            this.UpdateThumbnail((double)(this.ParentTrack.ThumbnailWidth - EasyModeConstant.LEFTMARGINTHUMBAIL - EasyModeConstant.RIGHTMARGINTHUMBAIL), type == ScreenViewType.Portrait ? EasyModeConstant.THUMBAIL_PORTRAIT_HEIGHT : EasyModeConstant.THUMBAIL_HEIGHT);
            UpdateUIElementHeight(type);
        }

        public void UpdateUIElementHeight(ScreenViewType type)
        {
            ImageHeight = type == ScreenViewType.Portrait ? (int)EasyModeConstant.THUMBAIL_PORTRAIT_HEIGHT : (int)EasyModeConstant.THUMBAIL_HEIGHT;
            InsertLineHeight = type == ScreenViewType.Portrait ? (int)EasyModeConstant.INSERTLINE_PORTRAIT_HEIGHT : (int)EasyModeConstant.INSERTLINE_HEIGHT;
        }

        /// <summary>
        /// Only video track items load a frame. The sizes are rounded to int, and a size that is
        /// zero or negative skips loading. The load is queued with Dispatcher.BeginInvoke, so it
        /// runs later on the dispatcher instead of inside this call.
        /// </summary>
        private void UpdateThumbnail(double width, double height)
        {
            IVideoTrackItem videoTrackItem = _model as IVideoTrackItem;
            if (videoTrackItem != null)
            {
                int iWidth = Convert.ToInt32(width);
                int iHeight = Convert.ToInt32(height);
                if (iWidth > 0 && iHeight > 0)
                {
                    Dispatcher.BeginInvoke(new Action(() => { videoTrackItem.LoadFirstFrame(iWidth, iHeight); }));
                }
            }
        }

        /// <summary>
        /// Hooks the selection handlers onto the element named "VideoGrid"; without that element no
        /// mouse selection happens on this item.
        /// </summary>
        private void OnLoaded(object sender)
        {
            FrameworkElement frameworkElement = sender as FrameworkElement;
            if (frameworkElement != null)
            {
                _view = frameworkElement;
                _videoBorder = _view.FindName("VideoGrid") as FrameworkElement;
                if (_videoBorder != null)
                {
                    _videoBorder.MouseLeftButtonDown += VideoBorder_MouseLeftButtonDown;
                    _videoBorder.MouseLeftButtonUp += _videoBorder_MouseLeftButtonUp;
                    _videoBorder.PreviewMouseRightButtonDown += _videoBorder_PreviewMouseRightButtonDown;
                }
            }
        }

        /// <summary>
        /// Looks the element up again on the unloaded view and detaches the handlers that OnLoaded
        /// attached, then drops both references.
        /// </summary>
        private void OnUnloaded(object sender)
        {
            FrameworkElement frameworkElement = sender as FrameworkElement;
            if (frameworkElement != null)
            {
                _view = frameworkElement;
                _videoBorder = _view.FindName("VideoGrid") as FrameworkElement;
                if (_videoBorder != null)
                {
                    _videoBorder.MouseLeftButtonDown -= VideoBorder_MouseLeftButtonDown;
                    _videoBorder.MouseLeftButtonUp -= _videoBorder_MouseLeftButtonUp;
                    _videoBorder.PreviewMouseRightButtonDown -= _videoBorder_PreviewMouseRightButtonDown;
                }
            }

            _videoBorder = null;
            _view = null;
        }

        /// <summary>
        /// Right-clicking an unselected item makes it the only selection before the context menu
        /// opens, while right-clicking a selected item keeps the existing multi-selection.
        /// </summary>
        private void _videoBorder_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsSelected)
            {
                this.ParentTrack.ClearAllSelecteds();
                this.IsSelected = true;
            }
        }

        /// <summary>
        /// Completes the deferred collapse from VideoBorder_MouseLeftButtonDown, but only when
        /// neither Ctrl nor Shift is held at release.
        /// </summary>
        private void _videoBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                if (this._removeOtherSelectors)
                {
                    this.ParentTrack.ClearAllSelecteds();
                    this.IsSelected = true;
                    _removeOtherSelectors = false;
                }
            }
        }

        /// <summary>
        /// Ctrl toggles this item. Shift extends from the last entry of SelectItems, and a plain
        /// click either makes this the only selection or, when it is already selected, defers the
        /// collapse to mouse-up.
        /// </summary>
        private void VideoBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _removeOtherSelectors = false;
            //CTRL
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                this.IsSelected = !this.IsSelected;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                List<ExpandItemViewModel> selectItems = this.ParentTrack.SelectItems;
                if (selectItems.Count > 0)
                {
                    ExpandItemViewModel item = selectItems[selectItems.Count - 1];
                    // The range runs from the earlier start to the later end, and items are
                    // matched by StartTime only. Example: an anchor at 100 with duration 50 and
                    // this item at 300 with duration 40 give [100, 340), which selects items
                    // starting at 100, 150 and 300 but not one at 340. Items outside the range
                    // keep their state.
                    long startTime = Math.Min(item.StartTime, this.StartTime);
                    long endTime = Math.Max(item.StartTime + item.Duration, this.StartTime + this.Duration);

                    foreach (TreeViewItemViewModel child in this.ParentTrack.Children)
                    {
                        ExpandItemViewModel model = child as ExpandItemViewModel;
                        if (model != null && model.StartTime >= startTime && model.StartTime < endTime)
                        {
                            model.IsSelected = true;
                        }
                    }
                }
                else
                {
                    this.IsSelected = true;
                }
            }
            else
            {
                if (!this.IsSelected)
                {
                    this.ParentTrack.ClearAllSelecteds();
                    this.IsSelected = true;
                }
                else
                {
                    _removeOtherSelectors = true;
                }
            }
        }

        protected void OnMouseDoubleClicked(object sender)
        {
            if (this.IsMovieTheme == false)
                TrimVideoOrImage();
        }

        /// <summary>
        /// Pre-trim opens from the command only while no more than one item is selected.
        /// </summary>
        private bool CanOpenPreTrim(object sender)
        {
            //multi selecte mode, can't open edit window, calls up pre-trim window 
            if (this.ParentTrack.SelectItems.Count > 1)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Passes the command parameter to the parent panel's DeleteItem and does nothing when the
        /// parent is not an ExpandPanelViewModel.
        /// </summary>
        protected void DeleteItems(object sender)
        {
            ExpandPanelViewModel toolSetViewModel = Parent as ExpandPanelViewModel;
            if (toolSetViewModel != null)
            {
                toolSetViewModel.DeleteItem(sender);
            }
        }

        /// <summary>
        /// Video items open the dialog as Video and image items as Picture; other types return
        /// without opening anything. Easy mode passes the easy model's video track operation, while
        /// timeline mode first requires the pre-trim license limitation value to be above zero.
        /// </summary>
        internal void TrimVideoOrImage()
        {
            PreTrimType type = PreTrimType.Video;
            if (_model is VideoItem)
            {
                type = PreTrimType.Video;
                VideoItem videoItem = _model as VideoItem;
                if (videoItem.LinkedItem != null)
                    type = PreTrimType.Video;
            }
            else if (_model is ImageItem)
                type = PreTrimType.Picture;
            else
                return;

            if (IsEasyMode)
            {
                PreTrimHelper.ShowPreTrimDlg(EditingViewSolution.EditViewModel.CurrentEasyModel.VideoTrack.ExpressTrackOperation, _model, type, PreTrimPlace.EasyMode);
            }
            else
            {
                if (SelleVan.Common.LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.TLIDVisionLimitationEditPreTrimOption, false, true) <= 0)
                    return;

                PreTrimHelper.ShowPreTrimDlg(this.DataModel, type, PreTrimPlace.Timeline);
            }
        }

        /// <summary>
        /// Theme items get only Delete, video and image items get Trim and Delete, and any other
        /// item gets an empty menu.
        /// </summary>
        protected virtual List<MenuItemSource> ConstructMenu()
        {
            List<MenuItemSource> list = new List<MenuItemSource>();

            if (IsMovieTheme)
            {
                list.Add(new MenuItemSource(Strings.EditingUIClipMenuDelete, IDeleteItemsCommand, TrackOperateMode.Normal, false));
            }
            else if(_model is VideoItem || _model is ImageItem)
            {
                list.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemTrim, IVideoPreTrimCommand, false));
                list.Add(new MenuItemSource(Strings.EditingUIClipMenuDelete, IDeleteItemsCommand, TrackOperateMode.Normal, false));
            }
            return list;
        }

        /// <summary>
        /// Re-raises the model's property name unchanged, so view-model properties with the same
        /// names, such as StartTime, Duration and Name, refresh their bindings.
        /// </summary>
        public void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.DataModel != null)
            {
                DataModel.PropertyChanged -= new PropertyChangedEventHandler(Model_PropertyChanged);
            }

            base.Dispose(disposing);
        }

        #region IDragDropHandler

        /// <summary>
        /// Link is used as the refusal effect; OnGiveFeedback shows the prohibition cursor for it.
        /// </summary>
        public void OnCancelDragLeave(DragEventArgs e)
        {
            if (_isAllowDrop == false)
            {
                e.Effects = DragDropEffects.Link;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only a List&lt;ExpandItemViewModel&gt; payload, the type that OnDragBegin sends, is a
        /// valid drop; anything else marks the objects invalid and returns before any other state
        /// is set.
        /// </summary>
        public void OnDragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(List<ExpandItemViewModel>)))
            {
                _isValidDropObjects = false;
                return;
            }
            _isValidDropObjects = true;

            _isAllowDrop = true;
            _dragStatus = DragStatus.ValidDrop;

            if (this.IsMovieTheme)
            {
                _isAllowDrop = false;
            }
            else if (e.Data.GetDataPresent(typeof(List<ExpandItemViewModel>)))
            {
                _moveItems = e.Data.GetData(typeof(List<ExpandItemViewModel>)) as List<ExpandItemViewModel>;
                // Each dragged item's index is taken from its own parent's children. After
                // sorting, the indexes are checked for gaps, so 2,3,4 is continuous and 2,4 is
                // not.
                List<int> items = _moveItems.Select(item => item.ParentTrack.Children.IndexOf(item)).ToList();
                items.Sort();
                bool itemsContinuous = true;
                if (items.Count > 1)
                {
                    int itemBefore = items[0];
                    for (int i = 1; i < items.Count; i++)
                    {
                        if (itemBefore + 1 != items[i])
                        {
                            itemsContinuous = false;
                            break;
                        }
                        itemBefore = items[i];
                    }
                }

                // A single item leaves itemsContinuous true. When a continuous block covers this
                // item's index, for example dragging 2,3,4 over item 3, the target is the dragged
                // block itself and the status becomes SourceDrop.
                if (itemsContinuous || items.Count == 1)
                {
                    int index = this.ParentTrack.Children.IndexOf(this);
                    if (index >= items.Min() && index <= items.Max())
                    {
                        _dragStatus = DragStatus.SourceDrop;
                    }
                }
            }

            // For SourceDrop the effects are left as they arrived; otherwise Copy means accepted
            // and Link means refused.
            if (_dragStatus != DragStatus.SourceDrop)
            {
                if (_isAllowDrop)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.Link;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Clears the visual hints and the drag state that OnDragEnter set, so a later enter starts
        /// fresh.
        /// </summary>
        public void OnDragLeave(object sender, DragEventArgs e)
        {
            this.UpdateHighlightBorder(false);
            this.IsExpandFrontInsertLineVisible = false;
            this.IsExpandBehindInsertLineVisible = false;
            _moveItems = null;

            _isAllowDrop = false;
            e.Handled = true;
        }

        /// <summary>
        /// Looks the border up by the name "HighlightBoarder" in the cached view. Hidden keeps the
        /// layout space, so hiding the border does not shift the thumbnail.
        /// </summary>
        void UpdateHighlightBorder(bool isShow)
        {
            FrameworkElement highlight = _view.FindName("HighlightBoarder") as FrameworkElement;
            if (highlight != null)
            {
                if (isShow)
                {
                    highlight.Visibility = Visibility.Visible;
                }
                else
                {
                    highlight.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// An invalid payload gets None and no insert line. Otherwise the pointer's X position
        /// relative to the view is compared with half the VideoGrid width; with a width of 120, X
        /// below 60 shows the front line and X of 60 or more shows the behind line.
        /// </summary>
        public void OnDragOver(object sender, DragEventArgs e)
        {
            double _posX = e.GetPosition(_view).X;
            if (!_isValidDropObjects)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            if (_dragStatus != DragStatus.SourceDrop && _isAllowDrop)
            {
                if (_posX < _videoBorder.ActualWidth/2)
                {
                    IsExpandBehindInsertLineVisible = false;
                    IsExpandFrontInsertLineVisible = true;
                }
                else
                {
                    IsExpandFrontInsertLineVisible = false;
                    IsExpandBehindInsertLineVisible = true;
                }
            }

            if (_dragStatus != DragStatus.SourceDrop)
            {
                if (_isAllowDrop)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.Link;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// A refused or self drop sets Link and returns without marking the event handled or
        /// clearing the drag state.
        /// </summary>
        public void OnDrop(object sender, DragEventArgs e)
        {
            if (!_isAllowDrop || _dragStatus == DragStatus.SourceDrop)
            {
                e.Effects = DragDropEffects.Link;
                return;
            }

            // The insert index starts at this item's position and moves one past it when the drop
            // lands on the right half, matching the behind line; for example, item 3 dropped on
            // the right becomes 4.
            int index = this.Index;
            if (_videoBorder != null && this != null)
            {
                Point currentPosition = e.GetPosition(this._videoBorder);

                if (currentPosition.X >= _videoBorder.ActualWidth/2)
                    index++;
            }

            // Source indexes are read at drop time from each item's parent, and
            // ParentTrack.MoveItems receives them together with the target index.
            List<int> indexList = _moveItems.Select(item => item.Index).ToList();

            this.ParentTrack.MoveItems(indexList, index);

            IsExpandFrontInsertLineVisible = false;
            IsExpandBehindInsertLineVisible = false;
            UpdateHighlightBorder(false);

            _moveItems = null;

            _isAllowDrop = false;
            e.Handled = true;
        }
        #endregion

        #region IDragBeginHandler Members

        /// <summary>
        /// No custom adorner is supplied, and the relative offset is always the origin.
        /// </summary>
        public DragAdorner DragAdorner
        {
            get { return null; }
        }

        public Point GetRelativeOffset(ref bool isVisible)
        {
            return new System.Windows.Point(0d, 0d);
        }

        /// <summary>
        /// Theme items never start a drag. Otherwise the whole current selection is dragged from
        /// the VideoGrid element, and its list type is the one OnDragEnter accepts.
        /// </summary>
        public void OnDragBegin(DragBeginEventArgs e)
        {
            if (this.IsMovieTheme)
            {
                return;
            }

            if (this.ParentTrack.SelectItems != null && this.ParentTrack.SelectItems.Count > 0)
            {
                DragDrop.DoDragDrop(this._videoBorder, this.ParentTrack.SelectItems,
                    DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            }
        }

        /// <summary>
        /// Shows the prohibition cursor when the target answered Link, and a hand cursor for every
        /// other effect.
        /// </summary>
        public void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.Link)
            {
                Mouse.SetCursor(CursorHelper.Prohibition);
            }
            else
            {
                Mouse.SetCursor(Cursors.Hand);
            }
            e.Handled = true;
        }
        #endregion
    }
}
