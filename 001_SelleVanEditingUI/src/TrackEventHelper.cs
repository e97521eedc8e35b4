/*
 * Connects one timeline track's WPF elements to its TrackViewModel. A left click in the content
 * grid selects the track's items according to the timeline's range tool. Dragging the header's
 * resize thumb moves a guide adorner and, on release, stores a user-defined height.
 * Double-clicking the name label swaps it for an editor textbox whose text is saved through the
 * track's history. Elements are found by name during the init methods and read later from fields,
 * so each init must come before its use and be paired with its UnInit or Detach.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    public class TrackEventHelper : IEventHelper
    {
        private readonly TrackViewModel _track;
        private readonly TimelineViewModel _timeline;

        /// <summary>
        /// _timeline is the root of the view-model tree and is used only by thumb_DragCompleted, to
        /// switch the whole timeline to user heights; click handling reads _track.Timeline instead.
        /// </summary>
        public TrackEventHelper(TrackViewModel viewmodel)
        {
            this._track = viewmodel;
            this._timeline = _track.GetRootElement() as TimelineViewModel;
           
        }

        /// <summary>
        /// _view is the content element passed to InitContentTrack or AttachUIEvent, and it is the
        /// coordinate basis for TopOffset and GetDraggingTime.
        /// </summary>
        private FrameworkElement _view;
        private FrameworkElement _itemsPanel;
        private FrameworkElement _headerTreeview;
        private FrameworkElement _timelineTracksGrid;
        /// <summary>
        /// TopOffset and IsMouseOver report positions in this scroll viewer's coordinates.
        /// </summary>
        private ScrollViewer _timelineContentScrollViewer;
        /// <summary>
        /// Its vertical offset is subtracted to turn header-tree positions into adorner positions.
        /// </summary>
        private ScrollViewer _timelineHeaderScrollViewer;
        private FrameworkElement _trackViewModelView;
        private List<TrackViewModel> _affecttracks = new List<TrackViewModel>();
        /// <summary>
        /// The guide adorner over the tracks grid exists only between InitResizeThumb and
        /// UnInitResizeThumb, and it is visible only while a drag is under way.
        /// </summary>
        private TrackResizeAdorner _resizeTrackAdorner;
        private TextBlock _nameText;
        /// <summary>
        /// Y of the track's top relative to the content scroll viewer, so the value changes as the
        /// user scrolls.
        /// </summary>
        public double TopOffset
        {
            get { return _view.TranslatePoint(new Point(0, 0), _timelineContentScrollViewer).Y; }
        }

        public double BottomOffset
        {
            // Adds the view model's ActualHeight rather than measuring the element.
            get { return TopOffset + _track.ActualHeight; }
        }

        public void InitContentTrack(FrameworkElement element)
        {
            _view = element;

            _itemsPanel = FrameworkElementExtension.FindChildFromName("TimelineTrackGrid", element);
            _timelineContentScrollViewer = FrameworkElementExtension.FindParentFromName("Timeline_ContentTrackScrollViewer", element) as ScrollViewer;
            // Unlike AttachUIEvent, this method hooks no preview handlers, so a locked track is
            // guarded only by the check inside the click handler.
            _itemsPanel.MouseLeftButtonDown += new MouseButtonEventHandler(_itemsPanel_MouseLeftButtonDown);
        }

        public void InitResizeThumb(Thumb thumb)
        {
            if (thumb != null)
            {
                thumb.DragStarted += new DragStartedEventHandler(thumb_DragStarted);
                thumb.DragCompleted += new DragCompletedEventHandler(thumb_DragCompleted);
                thumb.DragDelta += new DragDeltaEventHandler(thumb_DragDelta);

                // The thumb's ancestors supply four elements: the header tree as the basis for
                // mouse Y, the tracks grid as adorner host and width source, the header track grid
                // for IsMouseOver, and the header scroll viewer. The tracks grid lookup starts
                // from the header tree, so the header tree must be found first.
                _headerTreeview = FrameworkElementExtension.FindParentFromName("Timeline_HeaderTracks", (FrameworkElement)thumb);
                _timelineTracksGrid = FrameworkElementExtension.FindParentFromName("Timeline_TracksGrid", _headerTreeview);
                _trackViewModelView = FrameworkElementExtension.FindParentFromName("Timeline_HeaderTrackGrid", (FrameworkElement)thumb);
                _timelineHeaderScrollViewer = FrameworkElementExtension.FindParentFromName("Timeline_HeaderTrackScrollViewer", (FrameworkElement)thumb) as ScrollViewer;
                _resizeTrackAdorner = new TrackResizeAdorner(_timelineTracksGrid);
                // The adorner stays hidden until a drag starts.
                _resizeTrackAdorner.Visibility = Visibility.Collapsed;
            }
        }

        public void UnInitResizeThumb(Thumb thumb)
        {
            if (thumb != null)
            {
                // Removing handlers through new delegate objects works because delegates compare
                // equal when their target and method match.
                thumb.DragStarted -= new DragStartedEventHandler(thumb_DragStarted);
                thumb.DragCompleted -= new DragCompletedEventHandler(thumb_DragCompleted);
                thumb.DragDelta -= new DragDeltaEventHandler(thumb_DragDelta);
                _headerTreeview = null;
                _timelineTracksGrid = null;
                _trackViewModelView = null;
                _timelineHeaderScrollViewer = null;
                if (_resizeTrackAdorner != null)
                {
                    // Remove is called before the reference is dropped, and a later
                    // InitResizeThumb creates a fresh adorner.
                    _resizeTrackAdorner.Remove();
                    _resizeTrackAdorner = null;
                }
            }
        }

        /// <summary>
        /// Runs in the tunnelling phase, so on a locked track, marking the event handled keeps the
        /// press from reaching child elements.
        /// </summary>
        private void VisuaiItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_track.IsLocked)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Compares against the header track grid's top, mapped into content scroll-viewer
        /// coordinates. The top edge is excluded and the bottom edge included: with top 40 and
        /// height 60, values above 40 up to 100 match, but 40 itself does not.
        /// </summary>
        public bool IsMouseOver(double verticalOffset)
        {
            double top = _trackViewModelView.TranslatePoint(new Point(0, 0), _timelineContentScrollViewer).Y;
            return verticalOffset > top && verticalOffset <= (top + _track.ActualHeight);
        }

        /// <summary>
        /// Adds the change to the affected track's height and checks the result against this
        /// track's MinHeight and MaxHeight, both inclusive. For example, height 60, change -40 and
        /// minimum 30 give 20, so the guide stops following the mouse.
        /// </summary>
        private bool CanContinueDrag(double vOffset)
        {
            double oldHeight = _track.ResizeAffectedTrack.ActualHeight;
            return ((oldHeight + vOffset) >= _track.MinHeight) && ((oldHeight + vOffset) <= _track.MaxHeight);
        }

        /// <summary>
        /// Despite its name, this returns the horizontal pixel position inside _view with no zoom
        /// conversion, and clamps positions left of the view to 0.
        /// </summary>
        public double GetDraggingTime(DragEventArgs e)
        {
            Point pt = e.GetPosition(_view);
            return pt.X > 0 ? pt.X : 0;
        }

        private double _startPos;
        /// <summary>
        /// _startPos records the mouse Y in header-tree coordinates; thumb_DragDelta uses it to pin
        /// the guide at the height limits.
        /// </summary>
        private void thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            _startPos = Mouse.GetPosition(_headerTreeview).Y;
            Rect rect = _resizeTrackAdorner.Rect;
            // The guide's Y is the mouse Y minus the header scroll offset, its width is the tracks
            // grid width less 17, and its height is the thumb's. thumb_DragDelta builds the same
            // rectangle.
            Rect rect2 = new Rect(0 - 0, Mouse.GetPosition(_headerTreeview).Y - _timelineHeaderScrollViewer.VerticalOffset, _timelineTracksGrid.ActualWidth - 17, (sender as Thumb).Height);
            _resizeTrackAdorner.Rect = rect2;
            _resizeTrackAdorner.Visibility = Visibility.Visible;
        }

        private void thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (CanContinueDrag(e.VerticalChange))
            {
                Rect rect = new Rect(0 - 0, Mouse.GetPosition(_headerTreeview).Y - _timelineHeaderScrollViewer.VerticalOffset, _timelineTracksGrid.ActualWidth - 17, (sender as Thumb).Height);
                _resizeTrackAdorner.Rect = rect;
            }
            else
            {
                // Out of range, the guide is pinned where the track edge would sit at the limit,
                // treating _startPos - oldHeight as the track top. For example, start 300, height
                // 80, minimum 30 and no scroll give 250. A change of zero leaves the guide where
                // it was.
                var temp = Mouse.GetPosition(_headerTreeview).Y;
                var tempas = _startPos;
                var oldHeight = _track.ResizeAffectedTrack.ActualHeight;
                if (e.VerticalChange < 0)
                {
                    Rect rects = new Rect(0 - 0, _startPos - oldHeight + _track.MinHeight - _timelineHeaderScrollViewer.VerticalOffset, _timelineTracksGrid.ActualWidth - 17, (sender as Thumb).Height);
                    _resizeTrackAdorner.Rect = rects;
                }
                else if (e.VerticalChange > 0)
                {
                    Rect rects = new Rect(0 - 0, _startPos - oldHeight + _track.MaxHeight - _timelineHeaderScrollViewer.VerticalOffset, _timelineTracksGrid.ActualWidth - 17, (sender as Thumb).Height);
                    _resizeTrackAdorner.Rect = rects;
                }
            }
        }

        private void thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Results at or beyond the limits store the MIN_TRACK_HEIGHT or MAX_TRACK_HEIGHT
            // constants, although the comparison itself uses this track's MinHeight and MaxHeight.
            if ((_track.ResizeAffectedTrack.ActualHeight + e.VerticalChange) <= _track.MinHeight)
            {
                _track.ResizeAffectedTrack.UserDefinedHeight = TimeLineConstant.MIN_TRACK_HEIGHT;
            }
            else if ((_track.ResizeAffectedTrack.ActualHeight + e.VerticalChange) >= _track.MaxHeight)
            {
                _track.ResizeAffectedTrack.UserDefinedHeight = TimeLineConstant.MAX_TRACK_HEIGHT;
            }
            else if (_track.ResizeAffectedTrack.UserDefinedHeight != 0)
            {
                // A track that already has a user height grows or shrinks by the drag amount.
                _track.ResizeAffectedTrack.UserDefinedHeight += e.VerticalChange;
            }
            else
            {
                // Without a user height, the starting size is the type's height for the track's
                // current Height setting. For example, 60 plus a change of 25 stores 85.
                _track.ResizeAffectedTrack.UserDefinedHeight = TimeLineConstant.GetTrackHeightByType(_track.ResizeAffectedTrack.Height, _track.ResizeAffectedTrack.TrackViewModelType) + e.VerticalChange;
            }

            // Once the size is stored, both the whole timeline and the affected track switch to
            // user-defined height mode.
            _timeline.Height = TrackHeight.User;
            _track.ResizeAffectedTrack.Height = TrackHeight.User;

            // Hides the guide but leaves it attached for the next drag.
            _resizeTrackAdorner.Visibility = Visibility.Collapsed;
        }

        private void _itemsPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A locked track returns without marking the event handled, so the press still bubbles
            // on.
            if (_track.IsLocked)
            {
                return;
            }

            TimelineViewModel timeline = _track.Timeline;
            if (timeline != null)
            {
                List<VisualItemViewModel> listSelect = new List<VisualItemViewModel>();
                // The range tools convert the click X into a time at the current zoom and pick
                // items from this track only. The picked items become the timeline's new selection
                // and the event is marked handled. Any other tool falls through with nothing
                // selected.
                if (timeline.SelectedTool == ToolButtonValue.RangeGapRight)
                {
                    Point p = e.GetPosition(this._itemsPanel);
                    var temp = p.X;
                    long time = TimeLineConstant.ConvertUIWidthToTime(timeline.Zoom, p.X);
                    foreach (VisualItemViewModel item in _track.Children)
                    {
                        // Selects items whose end is at or after the click time. For example, with
                        // time 100, an item starting at 50 and lasting 40 ends at 90 and is
                        // skipped.
                        if (item.StartTime + item.Duration >= time)
                        {
                            listSelect.Add(item);
                        }
                    }

                    timeline.SetSelectors(listSelect);

                    e.Handled = true;
                }
                else if (timeline.SelectedTool == ToolButtonValue.RangeGapLeft)
                {
                    Point p = e.GetPosition(this._itemsPanel);
                    var temp = p.X;
                    long time = TimeLineConstant.ConvertUIWidthToTime(timeline.Zoom, p.X);
                    foreach (VisualItemViewModel item in _track.Children)
                    {
                        // Selects items that start at or before the click time, whatever their
                        // length, so the same item at 50 is included for time 100.
                        if (item.StartTime <= time)
                        {
                            listSelect.Add(item);
                        }
                    }

                    timeline.SetSelectors(listSelect);

                    e.Handled = true;
                }
                else if (timeline.SelectedTool == ToolButtonValue.AllTracks)
                {
                    Point p = e.GetPosition(this._itemsPanel);
                    var temp = p.X;
                    long time = TimeLineConstant.ConvertUIWidthToTime(timeline.Zoom, p.X);
                    // Every child of this track is selected; the click time does not filter
                    // anything.
                    foreach (VisualItemViewModel item in _track.Children)
                    {
                        listSelect.Add(item);
                    }

                    timeline.SetSelectors(listSelect);

                    e.Handled = true;
                }
            }
        }

        internal void InitTrackRename(TextBlock nameBlock)
        {
            _nameText = nameBlock;
            nameBlock.MouseLeftButtonDown += new MouseButtonEventHandler(trackName_MouseLeftButtonDown);
            // The editor is found through the name block's name scope. If it is absent, only
            // double-click handling is wired and ChangeRenameStatus returns early.
            TextBox text = _nameText.FindName("TrackNameEditor") as TextBox;
            if (text != null)
            {
                text.KeyDown += new KeyEventHandler(trackNameEditor_KeyDown);
                text.LostFocus += new RoutedEventHandler(trackNameEditor_LostFocus);
                // LostFocus and LostKeyboardFocus share one handler, so it can run twice. The
                // first run collapses the editor, and the visibility check then makes the second
                // run a no-op.
                text.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(trackNameEditor_LostFocus);
                text.MouseRightButtonUp += new MouseButtonEventHandler(trackNameEditor_MouseRightButtonUp);
            }

        }

        /// <summary>
        /// Set by a right-button release in the editor, so the next focus-loss call is swallowed
        /// without closing or saving the edit.
        /// </summary>
        private bool editorContextMenuOpening;
        private void trackNameEditor_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            editorContextMenuOpening = true;
        }

        /// <summary>
        /// False only between an Escape press and the focus loss that press triggers, which then
        /// discards the edit.
        /// </summary>
        private bool shouldLostFocusSave = true;
        private void trackNameEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            if (editorContextMenuOpening)
            {
                editorContextMenuOpening = false;
                return;
            }
            TextBox text = sender as TextBox;
            if (text.Visibility == Visibility.Visible)
            {
                // The editor is closed before any save checks, so losing focus always ends
                // editing, even when nothing is saved.
                ChangeRenameStatus(false);

                if (!shouldLostFocusSave)
                {
                    shouldLostFocusSave = true;
                    return;
                }

                // Saves only a changed name on an unlocked track, trimmed first and only if not
                // blank. For example, "  Voice " is stored as "Voice", while whitespace-only text
                // keeps the old name.
                if ((text.DataContext as TrackViewModel).Name != text.Text)
                {
                    if (!_track.IsLocked)
                    {
                        if (text.Text != null)
                        {
                            string nameString = text.Text.Trim();

                            if (!string.IsNullOrEmpty(nameString))
                            {
                                // Start and Commit bracket the assignment so the rename becomes
                                // one history step labelled Name.
                                _track.History.Start("Name");
                                (text.DataContext as TrackViewModel).Name = nameString;
                                _track.History.Commit();
                            }
                        }
                    }
                }

                shouldLostFocusSave = true;
            }
        }

        internal void UnInitTrackRename(TextBlock nameBlock)
        {
            _nameText = null;
            // Undoes each subscription made by InitTrackRename, looking the editor up again by
            // name.
            nameBlock.MouseLeftButtonDown -= new MouseButtonEventHandler(trackName_MouseLeftButtonDown);
            TextBox text = nameBlock.FindName("TrackNameEditor") as TextBox;
            if (text != null)
            {
                text.KeyDown -= new KeyEventHandler(trackNameEditor_KeyDown);
                text.LostFocus -= new RoutedEventHandler(trackNameEditor_LostFocus);
                text.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(trackNameEditor_LostFocus);
                text.MouseRightButtonUp -= new MouseButtonEventHandler(trackNameEditor_MouseRightButtonUp);
            }
        }

        private void trackNameEditor_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Escape both leave the editor by moving focus away. The flag set first
            // decides whether the resulting focus loss saves or discards the text.
            switch (e.Key)
            {
                case Key.Enter:
                    shouldLostFocusSave = true;
                    ReleaseFocus();
                    break;
                case Key.Escape:
                    shouldLostFocusSave = false;
                    ReleaseFocus();
                    break;
            }
        }

        private void trackName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click on an unlocked track opens the editor, but every press is marked
            // handled so it does not reach the label's parents.
            if (e.ClickCount == 2)
            {
                if (!_track.IsLocked)
                {
                    ChangeRenameStatus(true);
                }
            }
            e.Handled = true;
        }

        internal void ChangeRenameStatus(bool isRename)
        {
            if (_track.IsLocked)
            {
                return;
            }

            // Relies on InitTrackRename having set _nameText.
            TextBox text = _nameText.FindName("TrackNameEditor") as TextBox;
            if (text == null)
            {
                return;
            }

            if (isRename)
            {
                _nameText.Visibility = Visibility.Collapsed;
                text.Visibility = Visibility.Visible;
                // Loads the current name, then focuses the editor and selects all of its text so
                // that typing replaces it.
                text.Text = (text.DataContext as TrackViewModel).Name;
                text.Focus();
                text.SelectAll();
            }
            else
            {
                _nameText.Visibility = Visibility.Visible;
                text.Visibility = Visibility.Collapsed;
            }
        }

        private void ReleaseFocus()
        {
            // Moves keyboard focus to the previous element instead of clearing it. That focus
            // change fires the editor's lost-focus handler, which does the save or discard. If the
            // focused element is not a UIElement, nothing happens.
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Previous);
            UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;
            if (elementWithFocus != null)
            {
                elementWithFocus.MoveFocus(request);
            }
        }

        #region Implementation of IEventHelper

        public void AttachUIEvent(FrameworkElement element)
        {
            _view = element;
            _itemsPanel = FrameworkElementExtension.FindChildFromName("TimelineTrackGrid", element);
            if (_itemsPanel != null)
            {
                _itemsPanel.MouseLeftButtonDown += new MouseButtonEventHandler(_itemsPanel_MouseLeftButtonDown);
            }
            // Besides the click handler, this hooks preview handlers that swallow left presses,
            // right presses and right releases on a locked track.
            element.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(VisuaiItem_PreviewMouseLeftButtonDown);
            element.PreviewMouseRightButtonDown += new MouseButtonEventHandler(element_PreviewMouseRightButtonDown);
            element.PreviewMouseRightButtonUp += new MouseButtonEventHandler(element_PreviewMouseRightButtonUp);
            _timelineContentScrollViewer = FrameworkElementExtension.FindParentFromName("Timeline_ContentTrackScrollViewer", element) as ScrollViewer;
        }

        private void element_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_track.IsLocked)
            {
                e.Handled = true;
            }
        }

        private void element_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_track.IsLocked)
            {
                e.Handled = true;
            }
        }

        public void DetachUIEvent(FrameworkElement element)
        {
            element.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(VisuaiItem_PreviewMouseLeftButtonDown);
            element.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(element_PreviewMouseRightButtonDown);
            element.PreviewMouseRightButtonUp -= new MouseButtonEventHandler(element_PreviewMouseRightButtonUp);
            // The items panel is looked up again from the element rather than read from the field,
            // so the handler is removed from the panel this element actually contains.
            _itemsPanel = FrameworkElementExtension.FindChildFromName("TimelineTrackGrid", element);
            if (_itemsPanel != null)
            {
                _itemsPanel.MouseLeftButtonDown -= new MouseButtonEventHandler(_itemsPanel_MouseLeftButtonDown);
            }

            // After these references are cleared, TopOffset, IsMouseOver and GetDraggingTime must
            // not be used until the helper is attached again.
            _timelineContentScrollViewer = null;
            _view = null;
            _itemsPanel = null;
        }

        #endregion

    }
}
