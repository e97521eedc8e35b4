using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Mouse handling of one timeline item's view: a click selects the item (Shift adds the span
    /// from the last clicked item) or, with the cutter tool, splits it; the cut position shown
    /// under the cutter tool, trimming the item from its edges (the thumbs ItemLeftThumb and
    /// ItemRightThumb of its view), and thumbnail refresh.
    /// </summary>
    public class ItemEventHelper : IEventHelper
    {
        private readonly TimelineViewModel _timeline;
        private readonly TrackViewModel _track;
        private readonly VisualItemViewModel _item;
        private FrameworkElement _view;
        private bool _isCutting;
        private long _cutTime;
        private long _trimStartOffset;
        private long _trimStartDuration;
        private long _trimStartTime;
        private double _trimDelta;

        public ItemEventHelper(TimelineViewModel timeline, TrackViewModel track, VisualItemViewModel item)
        {
            _timeline = timeline;
            _track = track;
            _item = item;
        }

        /// <summary>
        /// True while a cut position is shown over the item.
        /// </summary>
        public bool IsCutting
        {
            get { return _isCutting; }
        }

        /// <summary>
        /// The item-relative frame where a cut would split the item.
        /// </summary>
        public long CutTime
        {
            get { return _cutTime; }
        }

        public void AttachUIEvent(FrameworkElement element)
        {
            _view = element;
            _view.MouseMove += View_MouseMove;
            _view.MouseLeave += View_MouseLeave;
            _view.MouseLeftButtonDown += View_MouseLeftButtonDown;
            Thumb leftThumb = _view.FindName("ItemLeftThumb") as Thumb;
            Thumb rightThumb = _view.FindName("ItemRightThumb") as Thumb;
            if (leftThumb != null)
            {
                leftThumb.DragStarted += LeftThumb_DragStarted;
                leftThumb.DragDelta += LeftThumb_DragDelta;
                leftThumb.DragCompleted += LeftThumb_DragCompleted;
            }
            if (rightThumb != null)
            {
                rightThumb.DragStarted += RightThumb_DragStarted;
                rightThumb.DragDelta += RightThumb_DragDelta;
                rightThumb.DragCompleted += RightThumb_DragCompleted;
            }
        }

        public void DetachUIEvent(FrameworkElement element)
        {
            if (element != null)
            {
                element.MouseMove -= View_MouseMove;
                element.MouseLeave -= View_MouseLeave;
                element.MouseLeftButtonDown -= View_MouseLeftButtonDown;
                Thumb leftThumb = element.FindName("ItemLeftThumb") as Thumb;
                Thumb rightThumb = element.FindName("ItemRightThumb") as Thumb;
                if (leftThumb != null)
                {
                    leftThumb.DragStarted -= LeftThumb_DragStarted;
                    leftThumb.DragDelta -= LeftThumb_DragDelta;
                    leftThumb.DragCompleted -= LeftThumb_DragCompleted;
                }
                if (rightThumb != null)
                {
                    rightThumb.DragStarted -= RightThumb_DragStarted;
                    rightThumb.DragDelta -= RightThumb_DragDelta;
                    rightThumb.DragCompleted -= RightThumb_DragCompleted;
                }
            }
            _view = null;
            _isCutting = false;
        }

        /// <summary>
        /// Places the cut at the mouse position over the item's view.
        /// </summary>
        public void UpdateCut()
        {
            if (_view == null || _timeline == null || !_view.IsMouseOver)
            {
                return;
            }
            double x = Mouse.GetPosition(_view).X;
            long frame = PixelsToFrames(x);
            _cutTime = Math.Max(0, Math.Min(frame, _item.Duration));
            _isCutting = _cutTime > 0 && _cutTime < _item.Duration;
        }

        /// <summary>
        /// Splits the item at the shown cut position, as one undo step.
        /// </summary>
        public void DoCutting()
        {
            if (!_isCutting || _item.DataModel == null || _track == null)
            {
                return;
            }
            EditingViewSolution.Current.History.Start("UndoUnit_Cut", EditingViewSolution.OnTimelineChanged);
            _track.DataModel.Cut(_item.DataModel, _item.StartTime + _cutTime);
            EditingViewSolution.Current.History.Commit();
            ClearCutUI();
        }

        public void ClearCutUI()
        {
            _isCutting = false;
            _cutTime = 0;
        }

        /// <summary>
        /// The left edge can move while the item has source before its start.
        /// </summary>
        public bool IsLeftTrimAvailable()
        {
            return _item.DataModel != null && _item.LeftOffset > 0;
        }

        /// <summary>
        /// The right edge can move while the item has source after its end.
        /// </summary>
        public bool IsRightTrimAvailable()
        {
            return _item.DataModel != null && _item.RightOffset > 0;
        }

        public void LeftThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            BeginTrim();
        }

        /// <summary>
        /// Dragging the left edge moves the item's start and its offset into the source together,
        /// keeping its end in place; it stops at the source's start and at a one-frame item.
        /// </summary>
        public void LeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            _trimDelta += e.HorizontalChange;
            long frames = PixelsToFrames(_trimDelta);
            frames = Math.Max(frames, -_trimStartOffset);
            frames = Math.Min(frames, _trimStartDuration - 1);
            _item.LeftOffset = _trimStartOffset + frames;
            _item.DataModel.StartTime = _trimStartTime + frames;
            _item.DataModel.Duration = _trimStartDuration - frames;
        }

        public void LeftThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            EndTrim("UndoUnit_TrimLeft");
        }

        public void RightThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            BeginTrim();
        }

        /// <summary>
        /// Dragging the right edge changes the item's length; it stops at the source's end and at a
        /// one-frame item.
        /// </summary>
        public void RightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            _trimDelta += e.HorizontalChange;
            long frames = PixelsToFrames(_trimDelta);
            frames = Math.Min(frames, _trimStartRight);
            frames = Math.Max(frames, 1 - _trimStartDuration);
            _item.RightOffset = _trimStartRight - frames;
            _item.DataModel.Duration = _trimStartDuration + frames;
        }

        public void RightThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            EndTrim("UndoUnit_TrimRight");
        }

        /// <summary>
        /// Redraws the item's view so its thumbnails are taken again.
        /// </summary>
        public void UpdateThumbnails()
        {
            if (_view != null)
            {
                _view.InvalidateVisual();
            }
        }

        /// <summary>
        /// Asks whether the audio linked to a deleted clip goes too: OK deletes it.
        /// </summary>
        public static MessageBoxResult ShowLinkedAudioDeleteWarningDlg()
        {
            TextBlock text = new TextBlock { Text = Strings.GetString("EditingUI.MessageLinkedAudioDelete"), TextWrapping = TextWrapping.Wrap };
            return MessageBox.Show(text, Strings.EditingUIDialogSelleVan, MessageBoxButtons.OK | MessageBoxButtons.Cancel, MessageBoxImage.Warning);
        }

        private long _trimStartRight;

        private void BeginTrim()
        {
            _trimDelta = 0;
            _trimStartOffset = _item.LeftOffset;
            _trimStartRight = _item.RightOffset;
            _trimStartDuration = _item.Duration;
            _trimStartTime = _item.StartTime;
        }

        /// <summary>
        /// The trim becomes one undo step: the model is put back, then set again inside the step.
        /// </summary>
        private void EndTrim(string undoName)
        {
            long offset = _item.LeftOffset;
            long right = _item.RightOffset;
            long start = _item.StartTime;
            long duration = _item.Duration;
            if (offset == _trimStartOffset && right == _trimStartRight && duration == _trimStartDuration)
            {
                return;
            }
            _item.LeftOffset = _trimStartOffset;
            _item.RightOffset = _trimStartRight;
            _item.DataModel.StartTime = _trimStartTime;
            _item.DataModel.Duration = _trimStartDuration;
            if (EditingViewSolution.Current != null)
            {
                EditingViewSolution.Current.History.Start(undoName, EditingViewSolution.OnTimelineChanged);
            }
            _item.LeftOffset = offset;
            _item.RightOffset = right;
            _item.DataModel.StartTime = start;
            _item.DataModel.Duration = duration;
            if (EditingViewSolution.Current != null)
            {
                EditingViewSolution.Current.History.Commit();
            }
        }

        private long PixelsToFrames(double pixels)
        {
            double zoom = _timeline == null ? 1d : _timeline.Zoom;
            return (long)Math.Round(pixels / (TimeLineConstant.ONE_FRAME_WIDTH * (zoom <= 0 ? 1d : zoom)));
        }

        private void View_MouseMove(object sender, MouseEventArgs e)
        {
            if (_timeline != null && _timeline.SelectedTool == ToolButtonValue.Blade)
            {
                UpdateCut();
            }
        }

        /// <summary>
        /// The cutter tool splits the item where it is clicked. The standard tool selects it, as
        /// the marquee's press on the tracks (TimelineEventHelper) does; Shift widens that to the
        /// span from the last clicked item, and the item becomes the last clicked.
        /// </summary>
        private void View_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_timeline == null || _item.IsLocked)
            {
                return;
            }
            if (_timeline.SelectedTool == ToolButtonValue.Blade)
            {
                UpdateCut();
                DoCutting();
                e.Handled = true;
                return;
            }
            TimelineEventHelper helper = _timeline.TimelineEventHelper;
            if ((_timeline.SelectedTool != ToolButtonValue.Standard && _timeline.SelectedTool != ToolButtonValue.Select) || helper == null)
            {
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0 && helper.HasLastClickedItem())
            {
                helper.ShiftSelect(_item, true);
            }
            else
            {
                if (!_item.IsSelected)
                {
                    _timeline.SetSelector(_item);
                }
                helper.UpdateLastClickedItem(_item);
            }
        }

        private void View_MouseLeave(object sender, MouseEventArgs e)
        {
            ClearCutUI();
        }
    }
}
