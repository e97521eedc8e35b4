/*
 * Shows the items of one VideoTrack as a grid of ExpandItemViewModel children, keeps that grid in
 * step with the track, and lets the user select, delete and drag-reorder the items.
 * UpdateVideoTrack, which the constructor also calls, unhooks and disposes the old children, sizes
 * thumbnails for the screen type, then rebuilds Children from the track's ReadOnlyItems. From then
 * on, VideoTrackViewModel_CollectionChanged mirrors adds and removes. The drag handlers share
 * _isAllowDrop, _isValidDropObjects, _moveItems and _highlightItem across enter, over, leave and
 * drop, and OnDrop turns the highlighted item into an insert index for MoveItems. Keyboard
 * selection and drop hit-testing read grid geometry from the ScrollViewer found in OnLoaded, so
 * they need the view to be loaded.
 */
using Ellemex.License;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Utilities.UndoRedo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Windows.Documents;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Implements IDragDropHandler, so drag events for the grid are routed here; Children holds one
    /// ExpandItemViewModel per track item, in track order.
    /// </summary>
    public class ExpandPanelViewModel : TreeViewItemViewModel, IDragDropHandler
    {
        /// <summary>
        /// Stays 0 until UpdatePivotWidth sets it; the grid math treats each cell as ThumbnailWidth
        /// + 33 wide.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ThumbnailWidthProperty = System.Windows.DependencyProperty.Register("ThumbnailWidth",
               typeof(double), typeof(ExpandPanelViewModel),
               new FrameworkPropertyMetadata((double)0));

        /// <summary>
        /// Starts at 163 but is overwritten by UpdatePivotHeight for the default, wide and portrait
        /// screen types.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ExpandItemHeightProperty = System.Windows.DependencyProperty.Register(
            "ExpandItemHeight", typeof(double), typeof(ExpandPanelViewModel),
            new FrameworkPropertyMetadata(163d));


        /// <summary>
        /// Track being mirrored; its ReadOnlyItems.CollectionChanged subscription is added in
        /// ApplyNewTrack and removed in Clear and Dispose.
        /// </summary>
        private VideoTrack _videoTrack;
        /// <summary>
        /// Cached Children count exposed for binding; it is refreshed after rebuilds, collection
        /// adds and removes, and DeleteItem.
        /// </summary>
        private int _itemsCount;
        /// <summary>
        /// Set in OnLoaded and nulled in OnUnLoaded; the index helpers dereference it, so keyboard
        /// and drag hit-testing work only while the view is loaded.
        /// </summary>
        private ScrollViewer _scrollView;
        /// <summary>
        /// Passed to every ExpandItemViewModel created here, including those built later from
        /// collection-change events.
        /// </summary>
        private ScreenViewType mScreenViewType;

        private bool _isAllowDrop;
        private bool _isValidDropObjects;
        /// <summary>
        /// Within this class it is only ever assigned Move, in OnDragEnter.
        /// </summary>
        private DragStatus _dragStatus = DragStatus.Move;
        /// <summary>
        /// Items carried by the current drag, read from the drag data in OnDragEnter and cleared on
        /// leave and drop.
        /// </summary>
        private List<ExpandItemViewModel> _moveItems;
        /// <summary>
        /// Item whose insert line is currently shown; OnDrop derives the target index from it, and
        /// null means no drop target.
        /// </summary>
        private ExpandItemViewModel _highlightItem = null;

        /// <summary>
        /// Passes null to the base, so this panel has no parent tree item; all setup after the null
        /// check happens in UpdateVideoTrack.
        /// </summary>
        public ExpandPanelViewModel(VideoTrack track, ScreenViewType type)
            : base(null)
        {
            if (track == null)
            {
                throw new ArgumentNullException("track can't be null");
            }

            UpdateVideoTrack(track, type);
        }

        /// <summary>
        /// Uses the solution-wide history, so the Start/Commit pairs below add to the same undo
        /// stack as the rest of the editor.
        /// </summary>
        public SelleVan.Utilities.UndoRedo.History History
        {
            get
            {
                return EditingViewSolution.Current.History;
            }
        }

        /// <summary>
        /// Builds a new list on each call, so callers get a snapshot that changing IsSelected or
        /// removing children will not disturb mid-loop.
        /// </summary>
        public List<ExpandItemViewModel> SelectItems
        {
            get
            {
                return (from item in Children
                        where item is ExpandItemViewModel && (item as ExpandItemViewModel).IsSelected
                        select item as ExpandItemViewModel).ToList();
            }
        }

        public double FrameRate
        {
            get
            {
                return EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
            }
        }

        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public int ItemsCount
        {
            get
            {
                return _itemsCount;
            }
            set
            {
                _itemsCount = value;
                OnPropertyChanged("ItemsCount");
            }
        }

        /// <summary>
        /// Each get returns a new DelegateCommand bound to the matching handler; the command
        /// properties below follow the same pattern.
        /// </summary>
        public ICommand CloseEditExpandCommand
        {
            get
            {
                return new DelegateCommand<object>(OnCloseEditExpand);
            }
        }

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
        public ICommand IDeleteItemCommand
        {
            get
            {
                return new DelegateCommand<object>(DeleteItem);
            }
        }

        public double ThumbnailWidth
        {
            get { return (double)GetValue(ThumbnailWidthProperty); }
            set { SetValue(ThumbnailWidthProperty, value); }
        }

        public double ExpandItemHeight
        {
            get { return (double)GetValue(ExpandItemHeightProperty); }
            set { SetValue(ExpandItemHeightProperty, value); }
        }

        /// <summary>
        /// Order matters: the screen type is stored before children are built so they receive it;
        /// Clear runs while _videoTrack still points at the old track, so the handler is removed
        /// from the right collection; thumbnails are updated only once the new children exist.
        /// </summary>
        public void UpdateVideoTrack(VideoTrack videoTrack, ScreenViewType type)
        {
            if (videoTrack == null)
            {
                throw new ArgumentNullException("videoTrack can't be null");
            }

            mScreenViewType = type;

            Clear();

            UpdatePivotWidth(type);
            UpdatePivotHeight(type);

            ApplyNewTrack(videoTrack);

            UpdateVideoTrackThumbnails(type);
        }

        /// <summary>
        /// Moves the currently selected items as one block so it starts at newIndex. oldIndexes is
        /// used only to correct newIndex for items removed ahead of it, except in Storyteller mode,
        /// where both are passed on unchanged.
        /// </summary>
        public void MoveItems(IList<int> oldIndexes, int newIndex)
        {
            // With nothing selected, it returns before an undo transaction is opened.
            if (SelectItems.Count == 0)
            {
                return;
            }

            // In the advanced view, a license limit of zero or less blocks the move, again before
            // any undo transaction starts.
            if (EditingViewSolution.EditViewModel.IsEasyModeView == false)
            {
                int max = LicenseHelper.GetLimitationValue(LicenseLimitationId.AdvancedEditingTimelineItemCount);
                if (max <= 0)
                {
                    return;
                }
            }

#region Undo
            // Opens the undo transaction that History.Commit closes at the end, so the removals,
            // inserts and shifts below form a single step.
            History.Start("Move items on expand page", () => EditingViewSolution.OnTimelineChanged());
            #endregion
            if (EditingViewSolution.CurrentMovieMode == SelleVan.Movie.Interface.MovieMode.Storyteller)
            {
                EditingViewSolution.EditViewModel.CurrentEasyModel.VideoTrack.MoveItems(oldIndexes, newIndex);
            }
            else
            {
				// Each moved item that sits before the target disappears when removed, so the
				// target shifts left once per such item. Example: oldIndexes {1,2} and newIndex 5
				// give newIndex 3 in the shortened track.
				for (int i = oldIndexes.Count - 1; i >= 0; i--)
                {
                    if (oldIndexes[i] < newIndex)
                    {
                        newIndex--;
                    }
                }

                // duration totals the moved video, audioOffset is the running start of the next
                // item inside the moved block, and audioDuration totals the audio that travels
                // with it.
                Int64 duration = 0;
                Int64 audioOffset = 0;
                Int64 audioDuration = 0;
                // Moved video and audio items are collected in selection order and later inserted
                // as blocks.
                IList<VisualItem> items = new List<VisualItem>(SelectItems.Count), audioItems = new List<VisualItem>(SelectItems.Count);
                foreach (var item in SelectItems)
                {
                    _videoTrack.Remove(item.DataModel);

                    SourceItem si = item.DataModel as SourceItem;

                    VideoTrack parentTrack = _videoTrack;

                    // A linked audio clip travels with its video only when it lives in this video
                    // track's own audio track.
                    if (si != null && si.LinkedItem != null
                        && parentTrack.AudioTrack.Equals(si.LinkedItem.FindParent<Track>()))//must be same audio track
                    {
                        parentTrack.AudioTrack.Remove(si.LinkedItem);
                        audioItems.Add(si.LinkedItem);
                        // Linked audio is rebased to the same offset as its video item. Example:
                        // selected items of 100 and 50 get video starts 0 and 100, and their
                        // linked audio also starts at 0 and 100.
                        si.LinkedItem.StartTime = audioOffset;
                        audioDuration += si.LinkedItem.Duration;
                    }
                    else if (si != null && si is CompositeItem && si.GroupType == ItemGroupType.ChapterTitles)
                    {
                        var audioItem = parentTrack.AudioTrack.Items.Where(aitem => aitem.GroupType == ItemGroupType.ChapterTitles && aitem.GroupID.Equals(si.GroupID)).ToList();
                        if (audioItem.Count > 0)
                        {
                            parentTrack.AudioTrack.Remove(audioItem[0]);
                            audioItems.Add(audioItem[0]);
                            audioItem[0].StartTime = audioOffset;
                            audioDuration += audioItem[0].Duration;
                        }
                        else
                        {
                            // No partner was found, so the item's time span is cut from the audio
                            // track instead; this uses the original StartTime, because rebasing
                            // happens only after this branch.
                            parentTrack.AudioTrack.ShiftRemove(item.DataModel.StartTime, item.DataModel.Duration);
                        }
                    }
                    else
                    {

                        // Items without movable linked audio also have their span cut from the
                        // audio track, which keeps the audio under later video aligned.
                        parentTrack.AudioTrack.ShiftRemove(item.DataModel.StartTime, item.DataModel.Duration);
                    }
                    items.Add(item.DataModel);
                    item.DataModel.StartTime = audioOffset;
                    audioOffset += item.DataModel.Duration;
                    duration += item.DataModel.Duration;
                }

                // The block goes right after the item that now precedes the target in the already
                // shortened track, or at time 0 when the target is the front.
                Int64 insertStart = 0;
                if (newIndex > 0)
                {
                    insertStart = _videoTrack.ReadOnlyItems[newIndex - 1].StartTime + _videoTrack.ReadOnlyItems[newIndex - 1].Duration;
                }

                _videoTrack.Insert(items, insertStart);
                // When the moving audio is longer than the moving video, later video is pushed
                // back by the difference. Example: duration 150 and audioDuration 200 shift video
                // from insertStart + 150 by 50.
                if (audioDuration > duration)
                {
                    _videoTrack.Shift(insertStart + duration, (audioDuration - duration));
                }


                if (audioItems.Count > 0)
                {
                    _videoTrack.AudioTrack.Insert(audioItems, insertStart);
                    // Audio that is shorter than its video leaves a gap, so audio after the
                    // inserted audio block is shifted by the difference to stay aligned with the
                    // video.
                    if (audioDuration < duration)
                    {
                        _videoTrack.AudioTrack.Shift(insertStart + audioDuration, (duration - audioDuration));
                    }
                }else
                {
                    // With no moving audio, the audio track is shifted by the full video duration,
                    // opening a gap that matches the spans cut out above.
                    _videoTrack.AudioTrack.Shift(insertStart, duration);
            }
            }


            #region Undo
            History.Commit();
            #endregion

        }

        /// <summary>
        /// _videoTrack is never null here because the constructor throws on a null track.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _videoTrack.ReadOnlyItems.CollectionChanged -= VideoTrackViewModel_CollectionChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Focus is taken so arrow keys reach OnPreviewKeyDownHandler; the ScrollViewer is looked
        /// up by the name "ExpandScrollView" inside the loaded element.
        /// </summary>
        private void OnLoaded(object sender)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                fe.Focus();

                fe.PreviewKeyDown += OnPreviewKeyDownHandler;

                _scrollView = fe.FindChildByName("ExpandScrollView") as ScrollViewer;
            }
        }

		/// <summary>
		/// After unload, _scrollView is null, so the grid helpers cannot run until the view is
		/// loaded again.
		/// </summary>
		private void OnUnLoaded(object sender)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                fe.PreviewKeyDown -= OnPreviewKeyDownHandler;
            }

            _scrollView = null;
        }

        private void OnCloseEditExpand(object sender)
        {
            EditingViewSolution.EditViewModel.CloseEditExpand();
        }

        /// <summary>
        /// Iterates the SelectItems snapshot, so clearing IsSelected during the loop does not
        /// change what is being enumerated.
        /// </summary>
        public void ClearAllSelecteds()
        {
            foreach (var selected in SelectItems)
            {
                selected.IsSelected = false;
            }
        }

        /// <summary>
        /// Deletes the selected items inside one undo transaction. In easy mode, transitions are
        /// preserved and soundtrack extras are removed; in advanced mode, linked audio and other
        /// members of the same group are removed too. ItemsCount is refreshed at the end.
        /// </summary>
        public void DeleteItem(object sender)
        {
            if (EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                #region undo
                History.Start("delete items on expand mode in express editing", () => EditingViewSolution.OnTimelineChanged());
                #endregion
                EasyModeViewModel easyModel = EditingViewSolution.EditViewModel.CurrentEasyModel;
                List<VisualItem> items = SelectItems.Select(item => item.DataModel).ToList<VisualItem>();
                // Selecting any soundtrack item triggers cleanup of soundtrack text at both ends
                // of the text track and of movie-theme music items.
                if (items.Count(i => i.GroupType == ItemGroupType.Soundtrack) > 0)
                {
                    // The last and first text items are checked separately, so a soundtrack item
                    // at each end is removed, and a single item at both ends is removed once.
                    VisualItem lastItem = easyModel.VideoTrack.TextTrack.ReadOnlyItems.LastOrDefault();
                    if (lastItem != null && lastItem.GroupType == ItemGroupType.Soundtrack)
                    {
                        easyModel.VideoTrack.TextTrack.Remove(lastItem);
                    }
                    VisualItem firstItem = easyModel.VideoTrack.TextTrack.ReadOnlyItems.FirstOrDefault();
                    if (firstItem != null && firstItem.GroupType == ItemGroupType.Soundtrack)
                    {
                        easyModel.VideoTrack.TextTrack.Remove(firstItem);
                    }

                    // Iterates a copy, so the loop is unaffected if RemoveItSelf changes
                    // MusicTrack.Children.
                    foreach (EasyModeVisualItemViewModel fitem in new List<TreeViewItemViewModel>(easyModel.MusicTrack.Children))
                    {
                        if (fitem.IsMovieTheme)
                        {
                            fitem.RemoveItSelf();
                        }
                    }
                }
                if (items.Count > 0)
                {
                    // Transitions are backed up before the removal and restored after it, so they
                    // survive the deletion.
                    easyModel.VideoTrack.BackupTransitions(items);
                    easyModel.VideoTrack.Remove(items);
                    easyModel.VideoTrack.RestoreTransitions();
                }
                #region undo
                History.Commit();
                #endregion
            }
            else
            {
                // License check happens before History.Start, so a blocked delete leaves no open
                // transaction.
                int max = LicenseHelper.GetLimitationValue(LicenseLimitationId.AdvancedEditingTimelineItemCount);
                if (max <= 0)
                {
                    return;
                }
                #region undo
                History.Start("delete items on expand mode in advanced editing", () => EditingViewSolution.OnTimelineChanged());
                #endregion
                // The list is captured up front because each removal can fire CollectionChanged
                // and drop children, which would shrink SelectItems mid-loop.
                List<VisualItem> items = SelectItems.Select(item => item.DataModel).ToList<VisualItem>();

                foreach (VisualItem item in items)
                {
                    _videoTrack.Remove(item);

                    SourceItem si = item as SourceItem;

                    // The linked item is removed from whichever Track parents it, not only from
                    // this track's audio track.
                    if (si != null && si.LinkedItem != null)
                    {
                        Track parent = si.LinkedItem.Parent as Track;
                        if (parent != null)
                        {
                            parent.Remove(si.LinkedItem);
                        }
                    }

                    // Other timeline items in the same soundtrack or chapter-title group are
                    // removed; items already in the delete list are skipped here because their own
                    // iteration removes them.
                    if (si != null && (si.GroupType == ItemGroupType.Soundtrack || si.GroupType == ItemGroupType.ChapterTitles))
                    {
                        foreach (var gItem in EditingViewSolution.EditViewModel.CurrentTimeline.GetAllItems())
                        {
                            if (gItem != null && gItem.GroupID == si.GroupID 
                                && gItem.GroupType == si.GroupType
                                && !items.Contains(gItem.DataModel))
                            {
                                gItem.ParentTrack.RemoveVisualItem(gItem.DataModel);
                            }
                        }
                    }
                }
                #region undo
                History.Commit();
                #endregion
            }

            ItemsCount = Children.Count();
        }

        #region Select items
        /// <summary>
        /// Maps a point to a cell index. rowCount is the number of cells that fit across, colCount
        /// is the number of rows, and cells are 162 high. Example: ExtentWidth 1000, ThumbnailWidth
        /// 167, ExtentHeight 324, x 450, y 200, no offsets give 5 across and 2 rows, column 2, row
        /// 1, index 7. The result can fall outside Children, so OnDragOver clamps it.
        /// </summary>
        private int GetItemIndexByPosition(double x, double y)
        {
            int itemHeight = 162;
            int rowCount = (int)(_scrollView.ExtentWidth / (ThumbnailWidth + 33));
            int colCount = (int)(_scrollView.ExtentHeight / itemHeight);

            int colIndex = (int)((x + _scrollView.HorizontalOffset) / _scrollView.ExtentWidth * rowCount);
            int rowIndex = (int)((y + _scrollView.VerticalOffset) / _scrollView.ExtentHeight * colCount);

            return rowIndex * rowCount + colIndex;
        }

        /// <summary>
        /// Returns the first index of the next row, not the same column. Example: 5 across and
        /// index 7 give 10. The caller rejects results that are not below Children.Count.
        /// </summary>
        private int GetNextRowIndex(ExpandItemViewModel item)
        {
            int index = Children.IndexOf(item);
            if (index >= 0)
            {
                int rowCount = (int)(_scrollView.ExtentWidth / (ThumbnailWidth + 33));
                int colCount = (ItemsCount + rowCount - 1) / rowCount;
                int currentRowIndex = index / rowCount;
                if (currentRowIndex >= colCount)
                {
                    return -1;
                }

                return rowCount * (currentRowIndex + 1);
            }

            return -1;
        }

        /// <summary>
        /// Returns the first index of the previous row, or -1 on the top row. Example: 5 across and
        /// index 7 give 0.
        /// </summary>
        private int GetPreviousRowIndex(ExpandItemViewModel item)
        {
            int index = Children.IndexOf(item);
            if (index >= 0)
            {
                int rowCount = (int)(_scrollView.ExtentWidth / (ThumbnailWidth + 33));
                int currentRowIndex = index / rowCount;
                if (currentRowIndex <= 0)
                {
                    return -1;
                }

                return rowCount * (currentRowIndex - 1);
            }

            return -1;
        }

        /// <summary>
        /// Left and Up anchor on the earliest-starting selected item, while Right and Down anchor
        /// on the latest. A move clears the whole selection and selects one item. At an edge, the
        /// selection stays as it is.
        /// </summary>
        private void MakeItemSelected(Key key)
        {
            var selectedItems = SelectItems;
            ExpandItemViewModel cItem = null;
            if (key == Key.Left)
            {
                if (selectedItems != null && selectedItems.Count > 0)
                {
                    cItem = selectedItems.FirstOrDefault(i => i.StartTime == selectedItems.Min(j => j.StartTime));
                }

                if (cItem != null)
                {
                    int index = Children.IndexOf(cItem);
                    if (index > 0)
                    {
                        foreach (var sItem in selectedItems)
                        {
                            sItem.IsSelected = false;
                        }

                        (Children[index - 1] as ExpandItemViewModel).IsSelected = true;
                    }
                }
                else
                {
                    // With nothing selected, Left starts from the last item and Right from the
                    // first; Up and Down do nothing.
                    if (Children.Count > 0)
                    {
                        (Children[Children.Count - 1] as ExpandItemViewModel).IsSelected = true;
                    }
                }
                
            }
            else if (key == Key.Right)
            {
                if (selectedItems != null && selectedItems.Count > 0)
                {
                    cItem = selectedItems.FirstOrDefault(i => i.StartTime == selectedItems.Max(j => j.StartTime));
                }
                if (cItem != null)
                {
                    int index = Children.IndexOf(cItem);
                    if (index < Children.Count - 1)
                    {
                        foreach (var sItem in selectedItems)
                        {
                            sItem.IsSelected = false;
                        }

                        (Children[index + 1] as ExpandItemViewModel).IsSelected = true;
                    }
                }
                else
                {
                    if (Children.Count > 0)
                    {
                        (Children[0] as ExpandItemViewModel).IsSelected = true;
                    }
                }
            }
            else if (key == Key.Up)
            {
                if (selectedItems != null && selectedItems.Count > 0)
                {
                    cItem = selectedItems.FirstOrDefault(i => i.StartTime == selectedItems.Min(j => j.StartTime));
                }

                if (cItem != null)
                {
                    int index = GetPreviousRowIndex(cItem);
                    if (index > -1 && index < Children.Count)
                    {
                        foreach (var sItem in selectedItems)
                        {
                            sItem.IsSelected = false;
                        }

                        (Children[index] as ExpandItemViewModel).IsSelected = true;
                    }
                }
            }
            else if (key == Key.Down)
            {
                if (selectedItems != null && selectedItems.Count > 0)
                {
                    cItem = selectedItems.FirstOrDefault(i => i.StartTime == selectedItems.Max(j => j.StartTime));
                }

                if (cItem != null)
                {
                    int index = GetNextRowIndex(cItem);
                    if (index > -1 && index < Children.Count)
                    {
                        foreach (var sItem in selectedItems)
                        {
                            sItem.IsSelected = false;
                        }

                        (Children[index] as ExpandItemViewModel).IsSelected = true;
                    }
                }
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Only arrow keys are consumed; marking them handled stops their default handling, such as
        /// scrolling.
        /// </summary>
        private void OnPreviewKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left
                || e.Key == Key.Right
                || e.Key == Key.Up
                || e.Key == Key.Down)
            {
                MakeItemSelected(e.Key);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Children are built back to front and each is inserted at 0, so their final order matches
        /// ReadOnlyItems.
        /// </summary>
        private void ApplyNewTrack(VideoTrack track)
        {
            _videoTrack = track;
            _videoTrack.ReadOnlyItems.CollectionChanged += VideoTrackViewModel_CollectionChanged;

            for (int i = _videoTrack.ReadOnlyItems.Count - 1; i >= 0; i--)
            {
                var itemViewModel = new ExpandItemViewModel(_videoTrack.ReadOnlyItems[i], this, mScreenViewType);
                Children.Insert(0, itemViewModel);
            }

            ItemsCount = Children.Count;
            OnPropertyChanged("Children");
        }

        /// <summary>
        /// Each child is disposed before the list is cleared; _videoTrack itself is kept, which
        /// lets UpdateVideoTrack replace it next.
        /// </summary>
        public void Clear()
        {
            foreach (TreeViewItemViewModel item in Children)
            {
                item.Dispose();
            }
            Children.Clear();

            if (_videoTrack != null)
            {
                _videoTrack.ReadOnlyItems.CollectionChanged -= VideoTrackViewModel_CollectionChanged;
            }
        }

        /// <summary>
        /// Changes that arrive while the expand view is hidden are ignored, so Children can differ
        /// from the track until UpdateVideoTrack rebuilds it.
        /// </summary>
        private void VideoTrackViewModel_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            if (EditingViewSolution.EditViewModel.IsExpandVisible == false)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems.Count > 0)
                        {
                            // Only the first new item is mirrored, inserted at the event's
                            // starting index.
                            var itemViewModel = new ExpandItemViewModel(e.NewItems[0] as VisualItem, this, mScreenViewType);
                            Children.Insert(e.NewStartingIndex, itemViewModel);

                            ItemsCount = Children.Count();
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        // The removal is guarded by index only; an out-of-range index is skipped.
                        if (e.OldStartingIndex < Children.Count)
                        {
                            Children[e.OldStartingIndex].Dispose();
                            Children.RemoveAt(e.OldStartingIndex);

                            ItemsCount = Children.Count();
                        }
                    }
                    break;
                // A Move only raises a Children change; the Children list itself is not reordered
                // here. Reset and Replace actions fall to default and are ignored.
                case NotifyCollectionChangedAction.Move:
                    OnPropertyChanged("Children");
                    break;
                default:
                    break;
            }
        }

        private void UpdateVideoTrackThumbnails(ScreenViewType type)
        {
            foreach (TreeViewItemViewModel item in Children)
            {
                ExpandItemViewModel exItemViewModel = item as ExpandItemViewModel;
                if (exItemViewModel != null)
                {
                    exItemViewModel.UpdateThumbnail(type);
                }
            }
        }

        /// <summary>
        /// Cell width is the thumbnail height scaled by the aspect ratio (4:3 default, 16:9 wide,
        /// 9:16 from the portrait height) plus both margins, truncated to an int. Other screen
        /// types leave the width unchanged.
        /// </summary>
        private void UpdatePivotWidth(ScreenViewType type)
        {
            switch (type)
            {
                case ScreenViewType.ModeDefaultScreen:
                    ThumbnailWidth = (int)(EasyModeConstant.THUMBAIL_HEIGHT * 4d / 3 + EasyModeConstant.LEFTMARGINTHUMBAIL + EasyModeConstant.RIGHTMARGINTHUMBAIL);
                    break;
                case ScreenViewType.ModeWideScreen:
                    ThumbnailWidth = (int)(EasyModeConstant.THUMBAIL_HEIGHT * 16 / 9d + EasyModeConstant.LEFTMARGINTHUMBAIL + EasyModeConstant.RIGHTMARGINTHUMBAIL);
                    break;
                case ScreenViewType.ModePortraitScreen:
                    ThumbnailWidth = (int)(EasyModeConstant.THUMBAIL_PORTRAIT_HEIGHT * 9d / 16 + EasyModeConstant.LEFTMARGINTHUMBAIL + EasyModeConstant.RIGHTMARGINTHUMBAIL);
                    break;
            }
        }

        /// <summary>
        /// Default and wide screens share the normal height; portrait uses its own height.
        /// </summary>
        private void UpdatePivotHeight(ScreenViewType type)
        {
            switch (type)
            {
                case ScreenViewType.ModeDefaultScreen:
                case ScreenViewType.ModeWideScreen:
                    ExpandItemHeight = EasyModeConstant.EXPAND_ITEM_NORMAL_HEIGHT;
                    break;
                case ScreenViewType.ModePortraitScreen:
                    ExpandItemHeight = EasyModeConstant.EXPAND_ITEM_PORTRAIT_HEIGHT;
                    break;
            }
        }

        #endregion

        #region DragDrop Event Handler
        /// <summary>
        /// Drags from Windows Explorer are left alone; for other drags, a disallowed drop shows the
        /// Link effect.
        /// </summary>
        public void OnCancelDragLeave(System.Windows.DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            if (!_isAllowDrop)
            {
                e.Effects = System.Windows.DragDropEffects.Link;
            }
        }

        /// <summary>
        /// Only a List&lt;ExpandItemViewModel&gt; payload is valid. Otherwise the drag is marked
        /// invalid, and OnDragOver then shows no effect. A valid drag resets _isAllowDrop, which a
        /// movie-theme target may have cleared during an earlier drag.
        /// </summary>
        public void OnDragEnter(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }
            if (!e.Data.GetDataPresent(typeof(List<ExpandItemViewModel>)))
            {
                _isValidDropObjects = false;
                return;
            }
            _isValidDropObjects = true;
            _isAllowDrop = true;
            _dragStatus = DragStatus.Move;
            if (e.Data.GetDataPresent(typeof(List<ExpandItemViewModel>)))
            {
                _moveItems = e.Data.GetData(typeof(List<ExpandItemViewModel>)) as List<ExpandItemViewModel>;
            }

            if (_dragStatus != DragStatus.None)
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
        }

        /// <summary>
        /// Hides any insert line and drops the drag state; _isValidDropObjects is kept until the
        /// next OnDragEnter.
        /// </summary>
        public void OnDragLeave(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }
            if (_highlightItem != null)
            {
                _highlightItem.IsExpandBehindInsertLineVisible = false;
                _highlightItem.IsExpandFrontInsertLineVisible = false;
                _highlightItem = null;
            }

            _moveItems = null;
            _isAllowDrop = false;
        }

        /// <summary>
        /// Recomputes the target on every move: the old highlight is cleared, and the index is
        /// clamped to the children's range. Hovering over one of the dragged items leaves no
        /// highlight, so dropping there does nothing.
        /// </summary>
        public void OnDragOver(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }
            double x = e.GetPosition(_scrollView).X;
            double y = e.GetPosition(_scrollView).Y;
            if (!_isValidDropObjects)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            if (_dragStatus != DragStatus.None && _isAllowDrop)
            {
                int index = GetItemIndexByPosition(x, y);

                if (_highlightItem != null)
                {
                    _highlightItem.IsExpandBehindInsertLineVisible = false;
                    _highlightItem.IsExpandFrontInsertLineVisible = false;
                    _highlightItem = null;
                }

                ExpandItemViewModel item = Children[Math.Min(Math.Max(0, index), Children.Count - 1)] as ExpandItemViewModel;
                // A movie-theme item under the pointer disables dropping until the next
                // OnDragEnter, even after the pointer moves on.
                if (item != null && item.IsMovieTheme)
                {
                    _isAllowDrop = false;
                }
                else if (!_moveItems.Contains(item))
                {
                    _highlightItem = item;
                    // The behind line shows only when the raw index is past the last item.
                    // Example: with 8 children, index 9 clamps to 7 and shows the behind line,
                    // meaning a drop after the last item.
                    _highlightItem.IsExpandBehindInsertLineVisible = index < Children.Count ? false : true;
                    _highlightItem.IsExpandFrontInsertLineVisible  = !_highlightItem.IsExpandBehindInsertLineVisible;
                }
            }

            if (_dragStatus != DragStatus.None)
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
        /// The target is the highlighted item's index, plus one when its behind line is shown; the
        /// dragged items' Index values go to MoveItems only as the old indexes, and MoveItems moves
        /// the current selection.
        /// </summary>
        public void OnDrop(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }
            if (!_isAllowDrop || _dragStatus == DragStatus.None)
            {
                e.Effects = DragDropEffects.Link;
                return;
            }

            if (_highlightItem != null)
            {
                List<int> indexes = _moveItems.Select(item => item.Index).ToList();
                int newIndex = Children.IndexOf(_highlightItem);
                if (_highlightItem.IsExpandBehindInsertLineVisible == true)
                {
                    newIndex++;
                }

                MoveItems(indexes, newIndex);

                _highlightItem.IsExpandFrontInsertLineVisible = false;
                _highlightItem.IsExpandBehindInsertLineVisible = false;
                _highlightItem = null;
            }

            _moveItems = null;
            _isAllowDrop = false;
        }
        #endregion
    }
}
