/*
 * Drives direct manipulation of one item in a WPF preview: moving it with snapping to other items
 * and guides, scaling it from four corner handles around its anchor point, rotating it, and
 * editing tilt-shift ellipse and line overlays. AttachUIEvent looks up named thumbs and shapes in
 * the view and subscribes handlers, and DetachUIEvent removes the same ones. Each gesture runs
 * start, delta, completion: the start handler stores reference points in shared fields and opens
 * an undo unit on the view model's History, each delta reads the mouse and writes normalized
 * values to the view model, and completion commits. Move, resize and rotate handlers return early
 * outside easy mode when a license limitation value is zero or less.
 */
using Ellemex.License;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Implements IEventHelper. The fields below carry state from one event of a gesture to the
    /// next, so a delta handler relies on the matching start handler having run first.
    /// GetActualRect is public because other preview items call it through their EventHelper when
    /// they collect snap targets.
    /// </summary>
    public class ItemPreviewEventHelper : IEventHelper
    {
        // Fields
        FrameworkElement _view;
        /// <summary>
        /// Canvas named "InnerCanvas" inside the view. Its Canvas.Left and Canvas.Top insets the
        /// visible area on every side, and the geometry code adds or removes that inset. It stays
        /// null when the name is missing, and the Visible* properties and scale helpers then use
        /// the full view.
        /// </summary>
        public FrameworkElement _innerView;
        /// <summary>
        /// Item view model. Position, scale and tilt-shift values written here are fractions of a
        /// reference size, not pixels: each handler divides a pixel distance by the playback grid
        /// or the preview canvas size before storing it.
        /// </summary>
        private ItemPreviewViewModel _viewModel;
        /// <summary>
        /// Parent preview view model. It supplies the snap switches, the other preview items, guide
        /// lines, the current play position, and the SnapAdorner shared through its own
        /// EventHelper.
        /// </summary>
        private PreviewViewModel _parent;
        /// <summary>
        /// Reached by going up to "PreviewGrid" and then down to "PlaybackGrid". This is the common
        /// coordinate space for mouse positions, item bounds and snap targets, and its size turns
        /// pixel moves into normalized positions.
        /// </summary>
        private FrameworkElement _playbackView;
        /// <summary>
        /// Tolerance used by DoubleEquals and by the near-zero checks in the scale helpers.
        /// </summary>
        private const double DMIN = 0.000001;
        /// <summary>
        /// The item's anchor point in playback grid coordinates, stored when a resize or rotate
        /// drag starts. It is the pivot for TranslateBackPoint and CountAngle during the deltas
        /// that follow.
        /// </summary>
        private Point _centerPoint;
        /// <summary>
        /// Gap between where the mouse grabbed a corner thumb and the visible corner it stands for.
        /// Deltas subtract it, so the corner follows the pointer and does not jump by the width of
        /// the grab.
        /// </summary>
        private Point _offsetPoint;
        /// <summary>
        /// Position values at move start. Each delta adds the total displacement since the start to
        /// these, instead of adding up small steps, so rounding does not build up.
        /// </summary>
        private double _originalX;
        private double _originalY;
        /// <summary>
        /// True only while the move drag has an undo unit it opened. The completion handler commits
        /// only when it is set, because a drag that the license gate refused opened nothing.
        /// </summary>
        private bool _positionHistoryStarted = false;

        // DragThumb
        private Point _startPoint;

        // Snap
        private const double HorSnapPixel = 10.0;
        /// <summary>
        /// Together with HorSnapPixel above: an item edge or center within 10 pixels of a target is
        /// pulled onto it. Both limits also set the sentinel used by the snap search.
        /// </summary>
        private const double VerSnapPixel = 10.0;
        /// <summary>
        /// Axis-aligned bounds of the item in playback coordinates at move start. Snap searches add
        /// the current drag offset to this fixed rect, so snapping never builds on an already
        /// snapped position.
        /// </summary>
        private Rect _oriRect;
        /// <summary>
        /// Targets for horizontal alignment, matched by their StartPoint.Y. The list is rebuilt at
        /// each move start and emptied at completion.
        /// </summary>
        private List<SnapPosition> _horSnapPositions;
        /// <summary>
        /// Targets for vertical alignment, matched by their StartPoint.X. The list has the same
        /// lifetime as the horizontal one.
        /// </summary>
        private List<SnapPosition> _verSnapPositions;

        // TiltShift
        private bool isMouseCaptured;
        /// <summary>
        /// Element that took mouse capture on a tilt-shift mouse-down. Move and up handlers act
        /// only when their sender is this element, so hovering other overlay parts changes nothing.
        /// </summary>
        private object capturedElement;
        /// <summary>
        /// Last mouse position in "ItemPreview" coordinates while a tilt-shift line is rotated. It
        /// is kept apart from _startPoint, which is in playback grid coordinates.
        /// </summary>
        private Point startPoint;
        #region Constructor
        /// <summary>
        /// Only stores references and resolves the two named elements; no handler is subscribed
        /// until AttachUIEvent runs.
        /// </summary>
        public ItemPreviewEventHelper(FrameworkElement element, ItemPreviewViewModel viewModel, PreviewViewModel parent)
        {
            _view = element;
            _viewModel = viewModel;
            _parent = parent;
            // The "as" cast gives null when the name is missing or the element is not a
            // FrameworkElement, which the null checks on _innerView allow for.
            _innerView = _view.FindName("InnerCanvas") as FrameworkElement;
            _playbackView = _view.FindParentByName("PreviewGrid").FindChildByName("PlaybackGrid");
        }
        #endregion

        #region Properties
        /// <summary>
        /// Top-left of the visible area in the view's own coordinates, moved inward by the inner
        /// canvas inset. Example: Canvas.Left 20 and Canvas.Top 10 give (20,10).
        /// </summary>
        protected Point VisibleLeftTop
        {
            get
            {
                Point result = new Point(0, 0);
                if (_innerView != null)
                {
                    result.X += (double)_innerView.GetValue(Canvas.LeftProperty);
                    result.Y += (double)_innerView.GetValue(Canvas.TopProperty);
                }
                return result;
            }
        }
        /// <summary>
        /// The same inset is taken off the far side, so the visible area is assumed centered.
        /// Example: a 400-wide view with Left 20 and Top 10 gives (380,10).
        /// </summary>
        protected Point VisibleRightTop
        {
            get
            {
                Point result = new Point(_view.ActualWidth, 0);
                if (_innerView != null)
                {
                    result.X -= (double)_innerView.GetValue(Canvas.LeftProperty);
                    result.Y += (double)_innerView.GetValue(Canvas.TopProperty);
                }
                return result;
            }
        }
        /// <summary>
        /// Bottom-left corner. Example: a 300-high view with Left 20 and Top 10 gives (20,290).
        /// </summary>
        protected Point VisibleLeftBottom
        {
            get
            {
                Point result = new Point(0, _view.ActualHeight);
                if (_innerView != null)
                {
                    result.X += (double)_innerView.GetValue(Canvas.LeftProperty);
                    result.Y -= (double)_innerView.GetValue(Canvas.TopProperty);
                }
                return result;
            }
        }
        /// <summary>
        /// Bottom-right corner. Example: a 400x300 view with Left 20 and Top 10 gives (380,290).
        /// Both resize and hit testing use these four corners.
        /// </summary>
        protected Point VisibleRightBottom
        {
            get
            {
                Point result = new Point(_view.ActualWidth, _view.ActualHeight);
                if (_innerView != null)
                {
                    result.X -= (double)_innerView.GetValue(Canvas.LeftProperty);
                    result.Y -= (double)_innerView.GetValue(Canvas.TopProperty);
                }
                return result;
            }
        }
        #endregion

        #region Thumb events
        /// <summary>
        /// Start of a move, shared by the "MoveThumb" and "AnchorPoint" thumbs. It stores the start
        /// mouse position, the original position and bounds, rebuilds both snap lists, and opens
        /// the position undo unit.
        /// </summary>
        void dragThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Outside easy mode, the drag is refused when the moving-picture limitation is zero or
            // less, or when position keyframes are on and the keyframe limitation is zero or less.
            // A refused start opens no undo unit and leaves _positionHistoryStarted false.
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false,
                    true) <= 0)
                    return;

                if (_viewModel.IsPositionKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false, true) <= 0)
                    return;
            }

            // Taken in playback coordinates so each delta can measure the total displacement from
            // here, rather than using the thumb's own change values.
            _startPoint = Mouse.GetPosition(_playbackView);
            _originalX = _viewModel.PositionValueX;
            _originalY = _viewModel.PositionValueY;
            // Bounds are taken once, before any movement, for the snap calculations on every delta
            // of this drag.
            _oriRect = GetActualRect();
            // Targets are rebuilt on every drag start because other items, the play position and
            // guide settings may have changed since the last drag.
            UpdateHorSnapPositions();
            UpdateVerSnapPositions();

            // Cleared so the completion handler can tell whether the drag changed anything; it
            // only logs that case and commits either way.
            _viewModel.IsPropertyChanged = false;
            if (_viewModel.History != null)
            {
                // Opens one undo unit for the whole drag. Its ActionUndoUnit calls
                // OnEffectPropertiesChanged over the item's time range (start time and duration),
                // so every position change made in the deltas falls into one undo step.
                _viewModel.History.Start("UndoUnit_Position", new ActionUndoUnit<TimelineRange>(
                EditingViewSolution.OnEffectPropertiesChanged,
                new TimelineRange(_viewModel.Model.StartTime, _viewModel.Model.Duration)), true);
                _positionHistoryStarted = true;
            }
        }

        /// <summary>
        /// One move step: measure displacement from the start point, add any snap correction,
        /// redraw the snap lines, then store the new normalized position.
        /// </summary>
        void dragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The gate is checked again on every delta, so a limitation that reaches zero during
            // the drag stops later moves.
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false) <= 0)
                    return;

                if (_viewModel.IsPositionKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false) <= 0)
                    return;
            }

            // Displacement is current mouse minus the start point, both in playback coordinates.
            // Example: start (300,200), now (340,195) gives x = 40, y = -5.
            Point offset = Mouse.GetPosition(_playbackView);
            double x = offset.X - _startPoint.X;
            double y = offset.Y - _startPoint.Y;

            //收集水平方向的吸附信息
            ObjectSnapGroup hSnap = CalHorObjectSnap(y);
            // Horizontal alignment moves the item vertically, so its offset is added to y.
            // Example: the top edge would land at 97 with a target at 100, so SnapOffset is +3 and
            // y grows by 3.
            if (hSnap != null && hSnap.SnapPosition.Count > 0)
            {
                y += hSnap.SnapOffset;
            }

            //计算垂直方向的吸附信息
            ObjectSnapGroup vSnap = CalVerObjectSnap(x);
            // Vertical alignment moves the item horizontally, so its offset is added to x, in the
            // same way as the horizontal case.
            if (vSnap != null && vSnap.SnapPosition.Count > 0)
            {
                x += vSnap.SnapOffset;
            }

            // The adorner's lines are rebuilt from nothing on each delta, so lines from the
            // previous mouse position go away even when nothing snaps now.
            _parent.EventHelper.SnapAdorner.SnapLines.Clear();
            //处理水平方向的吸附辅助线
            if (hSnap != null && hSnap.SnapPosition.Count > 0)
            {
                // Each matched source (top, center or bottom) gives one line from its target. The
                // line is then stretched so it also reaches the moved item.
                foreach (var snapObject in hSnap.SnapPosition)
                {
                    SnapLine line = snapObject.GetSnapLine(SnapOrientation.Horizontal);
                    if (line != null)
                    {
                        double startX = line.StartPoint.X;
                        double endX = line.EndPoint.X;
                        //处理元素中线左右边吸附辅助线延伸
                        if (snapObject.SourceType == SnapSourceType.Center)
                        {
                            double centerX = _oriRect.Left + _oriRect.Width / 2 + x;
                            startX = Math.Min(startX, centerX);
                            endX = Math.Max(endX, centerX);
                        }
                        //处理元素左右边吸附辅助线延伸
                        else if (snapObject.SourceType == SnapSourceType.Top ||
                            snapObject.SourceType == SnapSourceType.Bottom)
                        {
                            // A top or bottom edge match stretches the line over both the moved
                            // item's left and right edges, so the guide covers the whole aligned
                            // edge.
                            double lineX = _oriRect.Left + x;
                            startX = Math.Min(startX, lineX);
                            endX = Math.Max(endX, lineX);

                            lineX = _oriRect.Right + x;
                            startX = Math.Min(startX, lineX);
                            endX = Math.Max(endX, lineX);
                        }

                        // The new ends are written back and CutHorSnapLine clamps them to the
                        // playback width before the line joins the adorner.
                        line.StartPoint = new Point(startX, line.StartPoint.Y);
                        line.EndPoint = new Point(endX, line.EndPoint.Y);
                        line.Type = SnapOrientation.Horizontal;
                        CutHorSnapLine(line);
                        _parent.EventHelper.SnapAdorner.SnapLines.Add(line);
                    }
                }
            }
            //处理垂直方向的吸附辅助线
            if (vSnap != null && vSnap.SnapPosition.Count > 0)
            {
                // Same as the horizontal pass, but lines run vertically and are stretched in Y.
                foreach (var snapObject in vSnap.SnapPosition)
                {
                    SnapLine line = snapObject.GetSnapLine(SnapOrientation.Vertical);
                    if (line != null)
                    {
                        double startY = line.StartPoint.Y;
                        double endY = line.EndPoint.Y;
                        //处理元素中线上下边吸附辅助线延伸
                        if (snapObject.SourceType == SnapSourceType.Center)
                        {
                            // A center match stretches the line to the moved item's center Y,
                            // taken from the start bounds plus the current y.
                            double centerY = _oriRect.Top + _oriRect.Height / 2 + y;
                            startY = Math.Min(startY, centerY);
                            endY = Math.Max(endY, centerY);
                        }
                        //处理元素上下边吸附辅助线延伸
                        else if (snapObject.SourceType == SnapSourceType.Left ||
                            snapObject.SourceType == SnapSourceType.Right)
                        {
                            // A left or right edge match stretches the line over the moved item's
                            // top and bottom.
                            double lineY = _oriRect.Top + y;
                            startY = Math.Min(startY, lineY);
                            endY = Math.Max(endY, lineY);

                            lineY = _oriRect.Bottom + y;
                            startY = Math.Min(startY, lineY);
                            endY = Math.Max(endY, lineY);
                        }
                        // X stays fixed; only the Y ends change, and CutVerSnapLine clamps them to
                        // the playback height.
                        line.StartPoint = new Point(line.StartPoint.X, startY);
                        line.EndPoint = new Point(line.EndPoint.X, endY);
                        line.Type = SnapOrientation.Vertical;
                        CutVerSnapLine(line);
                        _parent.EventHelper.SnapAdorner.SnapLines.Add(line);
                    }
                }
            }
            // Redraws the adorner once, after every line for this step has been added.
            _parent.EventHelper.SnapAdorner.UpdatePosition();

            // Pixel displacement becomes a fraction of the playback grid added to the start value.
            // Example: an 800-wide grid, x = 40 and original X 0.5 give 0.55.
            double positionX = (x / _playbackView.ActualWidth) + _originalX;
            double positionY = (y / _playbackView.ActualHeight) + _originalY;
            _viewModel.SetPositionX(positionX);
            _viewModel.SetPositionY(positionY);
        }

        /// <summary>
        /// End of a move. It removes the snap lines and targets, and then the finally block closes
        /// the undo unit only when this drag opened it.
        /// </summary>
        void dragThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                // The same gate as the other move handlers; the finally block below still runs
                // when this returns early.
                if (!EditingViewSolution.EditViewModel.IsEasyModeView)
                {
                    if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC,
                            checkUiState: false) <= 0)
                        return;

                    if (_viewModel.IsPositionKeyframeEnabled && LicenseHelper.GetLimitationValue(
                                LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false) <= 0)
                        return;
                }

                // The adorner is redrawn only when there were lines to remove.
                if (_parent.EventHelper.SnapAdorner.SnapLines.Count > 0)
                {
                    _parent.EventHelper.SnapAdorner.SnapLines.Clear();
                    _parent.EventHelper.SnapAdorner.UpdatePosition();
                }
                // The lists are emptied but kept, and the next start refills them. The null checks
                // cover a completion that comes before any start has made them.
                if (_horSnapPositions != null)
                {
                    _horSnapPositions.Clear();
                }
                if (_verSnapPositions != null)
                {
                    _verSnapPositions.Clear();
                }
            }
            finally
            {
                // Done in finally so an undo unit opened at drag start is not left open by an
                // early return or an exception in the cleanup above.
                if (_positionHistoryStarted)
                {
                    // The unit may already have been closed somewhere else; then there is nothing
                    // to commit and the case is only logged.
                    if (_viewModel.History != null && _viewModel.History.IsStarted)
                    {
                        // A drag that changed nothing is still committed, after a log line giving
                        // the item's time range.
                        if (!_viewModel.IsPropertyChanged)
                        {
                            NVTrace.TraceOutput(
                                "Position drag completed without changes; closing undo command. StartTime={0}, Duration={1}",
                                _viewModel.Model.StartTime,
                                _viewModel.Model.Duration);
                        }
                        _viewModel.History.Commit();
                    }
                    else
                    {
                        NVTrace.TraceOutput(
                            "Position drag undo command was already closed. StartTime={0}, Duration={1}",
                            _viewModel.Model.StartTime,
                            _viewModel.Model.Duration);
                    }
                    // Reset so a later completion without a matching start does not commit someone
                    // else's unit.
                    _positionHistoryStarted = false;
                }
            }
        }
        /// <summary>
        /// Start of a resize from the top-left handle. It stores the anchor in playback coordinates
        /// and the grab gap to the visible top-left corner, then opens a scale undo unit.
        /// </summary>
        void leftTop_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                // Same gate as the move, but it checks the scale keyframe flag instead of the
                // position one.
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false,
                    true) <= 0)
                    return;

                if (_viewModel.IsScaleKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false, true) <= 0)
                    return;
            }

            // Anchor values are fractions of the view size. Example: anchor (0.5,0.5) on a 400x300
            // view is (200,150) in view coordinates. TranslatePoint then applies whatever
            // transforms lie between the view and the playback grid, rotation included.
            _centerPoint = _view.TranslatePoint(new Point(_view.ActualWidth * _viewModel.AnchorPointValueX,
                _view.ActualHeight * _viewModel.AnchorPointValueY), _playbackView);
            // When the sender is not a Thumb, _offsetPoint keeps the value from an earlier drag.
            Thumb thumb = sender as Thumb;
            if (thumb != null)
            {
                Point p = Mouse.GetPosition(thumb);
                Point t = _view.TranslatePoint(VisibleLeftTop, thumb);
                // Both points are in thumb coordinates. Example: mouse at (6,6) and corner at
                // (5,5) give an offset of (1,1), which each delta subtracts from the mouse.
                _offsetPoint = new Point(p.X - t.X, p.Y - t.Y);
            }
            
            // Unlike the move, no flag records that the unit was opened; ResizeThumb_DragCompleted
            // commits whenever History exists.
            _viewModel.IsPropertyChanged = false;
            if (_viewModel.History != null)
            {
                _viewModel.History.Start("UndoUnit_Scale", new ActionUndoUnit<TimelineRange>(
                EditingViewSolution.OnEffectPropertiesChanged,
                new TimelineRange(_viewModel.Model.StartTime, _viewModel.Model.Duration)), true);
            }
        }

        /// <summary>
        /// Start of a resize from the bottom-right handle; the same as the top-left start, except
        /// the grab gap is measured to VisibleRightBottom.
        /// </summary>
        void rightBottom_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false,
                    true) <= 0)
                    return;

                if (_viewModel.IsScaleKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false, true) <= 0)
                    return;
            }

            _centerPoint = _view.TranslatePoint(new Point(_view.ActualWidth * _viewModel.AnchorPointValueX,
                _view.ActualHeight * _viewModel.AnchorPointValueY), _playbackView);
            Thumb thumb = sender as Thumb;
            if (thumb != null)
            {
                Point p = Mouse.GetPosition(thumb);
                Point t = _view.TranslatePoint(VisibleRightBottom, thumb);
                _offsetPoint = new Point(p.X - t.X, p.Y - t.Y);
            }

            _viewModel.IsPropertyChanged = false;
            if (_viewModel.History != null)
            {
                _viewModel.History.Start("UndoUnit_Scale", new ActionUndoUnit<TimelineRange>(
                EditingViewSolution.OnEffectPropertiesChanged,
                new TimelineRange(_viewModel.Model.StartTime, _viewModel.Model.Duration)), true);
            }
        }

        /// <summary>
        /// Start of a resize from the bottom-left handle; the grab gap is measured to
        /// VisibleLeftBottom.
        /// </summary>
        void leftBottom_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false,
                    true) <= 0)
                    return;

                if (_viewModel.IsScaleKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false, true) <= 0)
                    return;
            }

            _centerPoint = _view.TranslatePoint(new Point(_view.ActualWidth * _viewModel.AnchorPointValueX,
                _view.ActualHeight * _viewModel.AnchorPointValueY), _playbackView);
            Thumb thumb = sender as Thumb;
            if (thumb != null)
            {
                Point p = Mouse.GetPosition(thumb);
                Point t = _view.TranslatePoint(VisibleLeftBottom, thumb);
                _offsetPoint = new Point(p.X - t.X, p.Y - t.Y);
            }

            _viewModel.IsPropertyChanged = false;
            if (_viewModel.History != null)
            {
                _viewModel.History.Start("UndoUnit_Scale", new ActionUndoUnit<TimelineRange>(
                EditingViewSolution.OnEffectPropertiesChanged,
                new TimelineRange(_viewModel.Model.StartTime, _viewModel.Model.Duration)), true);
            }
        }

        /// <summary>
        /// Start of a resize from the top-right handle; the grab gap is measured to
        /// VisibleRightTop.
        /// </summary>
        void rightTop_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false,
                    true) <= 0)
                    return;

                if (_viewModel.IsScaleKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false, true) <= 0)
                    return;
            }

            _centerPoint = _view.TranslatePoint(new Point(_view.ActualWidth * _viewModel.AnchorPointValueX,
                _view.ActualHeight * _viewModel.AnchorPointValueY), _playbackView);
            Thumb thumb = sender as Thumb;
            if (thumb != null)
            {
                Point p = Mouse.GetPosition(thumb);
                Point t = _view.TranslatePoint(VisibleRightTop, thumb);
                _offsetPoint = new Point(p.X - t.X, p.Y - t.Y);
            }

            _viewModel.IsPropertyChanged = false;
            if (_viewModel.History != null)
            {
                _viewModel.History.Start("UndoUnit_Scale", new ActionUndoUnit<TimelineRange>(
                EditingViewSolution.OnEffectPropertiesChanged,
                new TimelineRange(_viewModel.Model.StartTime, _viewModel.Model.Duration)), true);
            }
        }

        /// <summary>
        /// One resize step for the top-left handle: find where the corner should be, undo the
        /// item's rotation around the anchor, and turn the corner's distance from the anchor into
        /// left and top scale values.
        /// </summary>
        void leftTop_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false) <= 0)
                    return;

                if (_viewModel.IsScaleKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false) <= 0)
                    return;
            }

            // The mouse minus the grab gap is the point the visible corner should follow, in
            // playback coordinates.
            Point newP = Mouse.GetPosition(_playbackView);
            Point p = _offsetPoint;
            newP.X = newP.X - p.X;
            newP.Y = newP.Y - p.Y;
            // Turning the point back by RotationValue around the anchor puts it in the item's
            // unrotated frame, so the X and Y distances from the anchor line up with the item's
            // width and height.
            Point transP = TranslateBackPoint(_centerPoint, newP, _viewModel.RotationValue);
            // Either helper may return -1 for "no valid scale", and DoScale skips negative values.
            DoScale(HorizontalScaleToLeft(transP.X), VerticalScaleToTop(transP.Y));
        }

        /// <summary>
        /// Resize step for the bottom-right handle, using the right and bottom scale helpers.
        /// </summary>
        void rightBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false) <= 0)
                    return;

                if (_viewModel.IsScaleKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false) <= 0)
                    return;
            }

            Point newP = Mouse.GetPosition(_playbackView);
            Point p = _offsetPoint;
            newP.X = newP.X - p.X;
            newP.Y = newP.Y - p.Y;
            Point transP = TranslateBackPoint(_centerPoint, newP, _viewModel.RotationValue);
            DoScale(HorizontalScaleToRight(transP.X), VerticalScaleToBottom(transP.Y));
        }

        /// <summary>
        /// Resize step for the bottom-left handle: left scale for X, bottom scale for Y.
        /// </summary>
        void leftBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false) <= 0)
                    return;

                if (_viewModel.IsScaleKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false) <= 0)
                    return;
            }

            Point newP = Mouse.GetPosition(_playbackView);
            Point p = _offsetPoint;
            newP.X = newP.X - p.X;
            newP.Y = newP.Y - p.Y;
            Point transP = TranslateBackPoint(_centerPoint, newP, _viewModel.RotationValue);
            DoScale(HorizontalScaleToLeft(transP.X), VerticalScaleToBottom(transP.Y));
        }

        /// <summary>
        /// Resize step for the top-right handle: right scale for X, top scale for Y.
        /// </summary>
        void rightTop_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false) <= 0)
                    return;

                if (_viewModel.IsScaleKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false) <= 0)
                    return;
            }

            Point newP = Mouse.GetPosition(_playbackView);
            Point p = _offsetPoint;
            newP.X = newP.X - p.X;
            newP.Y = newP.Y - p.Y;
            Point transP = TranslateBackPoint(_centerPoint, newP, _viewModel.RotationValue);
            DoScale(HorizontalScaleToRight(transP.X), VerticalScaleToTop(transP.Y));
        }

        /// <summary>
        /// Shared completion for all four corner handles. After the gate it commits the scale unit
        /// opened at drag start.
        /// </summary>
        void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false) <= 0)
                    return;

                if (_viewModel.IsScaleKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false) <= 0)
                    return;
            }

            if (_viewModel.History != null)
            {
                _viewModel.History.Commit();
            }
        }

        /// <summary>
        /// One rotation step. It takes the angle swept around the anchor from the previous mouse
        /// position to the current one, adds it to the item's rotation, and moves the reference
        /// point forward so the next step measures only new movement.
        /// </summary>
        void RotateThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false) <= 0)
                    return;

                if (_viewModel.IsRotationKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false) <= 0)
                    return;
            }

            // CountAngle gives a positive value for clockwise movement on screen. Example: anchor
            // (0,0), previous (10,0), current (0,-10) is a quarter turn counter-clockwise on
            // screen and gives -90.
            Point endP = Mouse.GetPosition(_playbackView);
            double angle = CountAngle(_centerPoint, _startPoint, endP);
            _viewModel.AddRotateAngle(angle);
            _startPoint = endP;
        }

        /// <summary>
        /// Start of a rotation. It stores the first mouse position and the anchor in playback
        /// coordinates, then opens a rotation undo unit.
        /// </summary>
        void RotateThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false,
                    true) <= 0)
                    return;

                if (_viewModel.IsRotationKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false, true) <= 0)
                    return;
            }

            // _startPoint here is the previous position for incremental rotation, not the move
            // start; the two gestures share the field.
            _startPoint = Mouse.GetPosition(_playbackView);
            _centerPoint = _view.TranslatePoint(new Point(_view.ActualWidth * _viewModel.AnchorPointValueX,
                _view.ActualHeight * _viewModel.AnchorPointValueY), _playbackView);

            _viewModel.IsPropertyChanged = false;
            if (_viewModel.History != null)
            {
                _viewModel.History.Start("UndoUnit_Rotation", new ActionUndoUnit<TimelineRange>(
                EditingViewSolution.OnEffectPropertiesChanged,
                new TimelineRange(_viewModel.Model.StartTime, _viewModel.Model.Duration)), true);
            }
        }

        /// <summary>
        /// Completion for all four rotate thumbs, gated like the others.
        /// </summary>
        void RotateThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (!EditingViewSolution.EditViewModel.IsEasyModeView)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LITN_MOVINGPICTURE_FUNC, checkUiState: false) <= 0)
                    return;

                if (_viewModel.IsRotationKeyframeEnabled && LicenseHelper.GetLimitationValue(
                            LicenseLimitationId.LITN_EFFECT_KEYFRAME, checkUiState: false) <= 0)
                    return;
            }

            // Like the resize and move handlers, this commits the unit opened at drag start even
            // when the rotation did not change any property.
            if (_viewModel.History != null)
            {
                _viewModel.History.Commit();
            }
        }
        #endregion

        #region Other methods
        //转换元素中心坐标到FrameworkElement中的坐标
        private Point TranslateBackPoint(Point center, Point translatedPoint, double angle)
        {
            // Turns translatedPoint counter-clockwise on screen by angle degrees around center,
            // which undoes a clockwise rotation of that size. A whole number of turns, or a point
            // on the center, is returned unchanged.
            if (angle % 360 == 0 || (translatedPoint.X == center.X && translatedPoint.Y == center.Y))
                return new Point(translatedPoint.X, translatedPoint.Y);

            // The C# remainder keeps the sign, so -450 becomes -90; the trigonometry works the
            // same for either sign.
            angle %= 360;
            double x = translatedPoint.X - center.X;
            // Y is flipped into a y-up frame so Atan2 gives ordinary math angles, and it is
            // flipped back when the result is built.
            double y = center.Y - translatedPoint.Y;
            //勾股定理求斜边
            double radius = Math.Sqrt(x * x + y * y);
            //已知两直角边求角度
            double a = Math.Atan2(y, x) + (angle * Math.PI / 180);
            // Example: center (0,0), point (10,0), angle 90. Then radius is 10, a is pi/2, xx is
            // about 0 and yy is 10, so the result is (0,-10), straight up on screen.
            double xx = radius * Math.Cos(a);
            double yy = radius * Math.Sin(a);
            return new Point(center.X + xx, center.Y - yy);
        }

        /// <summary>
        /// Signed angle in degrees from the end direction to the start direction around center,
        /// both taken in a y-up frame. The result is kept between -180 and 180.
        /// </summary>
        private double CountAngle(Point center, Point start, Point end)
        {
            // Example across the wrap: start at 170 degrees and end at -170 degrees give 340,
            // which becomes -20. A small counter-clockwise move therefore gives a small negative
            // angle, not a near-full turn.
            double staAngle = Math.Atan2(center.Y - end.Y, end.X - center.X);
            double angle = (Math.Atan2(center.Y - start.Y, start.X - center.X) - staAngle) * 180 / Math.PI;
            if (angle > 180)
                angle = angle - 360;
            if (angle < -180)
                angle = angle + 360;
            return angle;
        }

        /// <summary>
        /// Shared mouse-down for tilt-shift lines and ellipses. Capturing the mouse keeps MouseMove
        /// and MouseLeftButtonUp coming to this element while the pointer is off it, and the undo
        /// unit groups every change made until release.
        /// </summary>
        private void TiltShift_CommonMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(sender as UIElement);
            isMouseCaptured = true;
            capturedElement = sender;

            if (_viewModel.History != null)
            {
                _viewModel.History.Start("UndoUnit_TiltShiftMouseDown", new ActionUndoUnit<TimelineRange>(
                EditingViewSolution.OnEffectPropertiesChanged,
                new TimelineRange(_viewModel.Model.StartTime, _viewModel.Model.Duration)), true);
            }
        }

        /// <summary>
        /// Acts only for the element that took capture. It releases capture, clears the flag and
        /// commits the unit opened on mouse-down.
        /// </summary>
        private void TiltShift_CommonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isMouseCaptured && sender == capturedElement)
            {
                Mouse.Capture(null);
                isMouseCaptured = false;

                if (_viewModel.History != null)
                {
                    _viewModel.History.Commit();
                }
            }
        }

        /// <summary>
        /// Always updates the resize cursor. While this element holds capture, it resizes the inner
        /// ellipse to pass through the mouse at its current aspect ratio and scales the outer
        /// ellipse by the same factor.
        /// </summary>
        private void innerEllipse_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            CheckTiltShiftEllipseCursor(sender, center);
            if (isMouseCaptured && sender == capturedElement)
            {
                FrameworkElement previewCanvas = _view.FindName("TiltShiftEllipseCanvas") as FrameworkElement;
                Point mousePoint = new Point(Mouse.GetPosition(previewCanvas).X, Mouse.GetPosition(previewCanvas).Y);
                // Stored values are fractions of the "TiltShiftEllipseCanvas" size, so they are
                // turned into pixels here.
                double insideEclipseWidth = _viewModel.TiltShiftOvalInsideValueX * previewCanvas.ActualWidth;
                double insideEclipseHeight = _viewModel.TiltShiftOvalInsideValueY * previewCanvas.ActualHeight;
                double eclipseCenterX = _viewModel.TiltShiftOvalCenterValueX * previewCanvas.ActualWidth;
                double eclipseCenterY = _viewModel.TiltShiftOvalCenterValueY * previewCanvas.ActualHeight;
                // distance1 is the X extent of an ellipse with the current width-to-height ratio
                // that passes through the mouse; distance2 is its Y extent. Example: ratio 2 (200
                // by 100), dx 0, dy 60 give distance1 120 and distance2 60.
                double distance1 = Math.Pow(Math.Pow(mousePoint.X - eclipseCenterX, 2) + Math.Pow(mousePoint.Y - eclipseCenterY, 2)
                    * Math.Pow(insideEclipseWidth / insideEclipseHeight, 2), 0.5);
                double distance2 = Math.Pow(Math.Pow((mousePoint.X - eclipseCenterX) * insideEclipseHeight / insideEclipseWidth, 2) + Math.Pow(mousePoint.Y - eclipseCenterY, 2), 0.5);
                // Worked out before InsideValueX is overwritten, because it needs the old value.
                // Example: canvas 400 wide, old X 0.5, distance1 120 give a new X of 0.3 and a
                // factor of 0.6, and both outer values are multiplied by 0.6.
                double newInsideOutsideRatio = distance1 / previewCanvas.ActualWidth / _viewModel.TiltShiftOvalInsideValueX;
                _viewModel.TiltShiftOvalInsideValueX = distance1 / previewCanvas.ActualWidth;
                _viewModel.TiltShiftOvalInsideValueY = distance2 / previewCanvas.ActualHeight;
                _viewModel.TiltShiftOvalOutsideValueX *= newInsideOutsideRatio;
                _viewModel.TiltShiftOvalOutsideValueY *= newInsideOutsideRatio;
            }
        }

        /// <summary>
        /// Always updates the cursor. While this element holds capture, it sets the outer ellipse
        /// through the mouse using the inner ellipse's aspect ratio, never smaller than the inner
        /// one on either axis.
        /// </summary>
        private void outterEllipse_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            CheckTiltShiftEllipseCursor(sender, center);
            if (isMouseCaptured && sender == capturedElement)
            {
                FrameworkElement previewCanvas = _view.FindName("TiltShiftEllipseCanvas") as FrameworkElement;
                Point mousePoint = new Point(Mouse.GetPosition(previewCanvas).X, Mouse.GetPosition(previewCanvas).Y);
                double insideEclipseWidth = _viewModel.TiltShiftOvalInsideValueX * previewCanvas.ActualWidth;
                double insideEclipseHeight = _viewModel.TiltShiftOvalInsideValueY * previewCanvas.ActualHeight;
                double eclipseCenterX = _viewModel.TiltShiftOvalCenterValueX * previewCanvas.ActualWidth;
                double eclipseCenterY = _viewModel.TiltShiftOvalCenterValueY * previewCanvas.ActualHeight;
                double distance1 = Math.Pow(Math.Pow(mousePoint.X - eclipseCenterX, 2) + Math.Pow(mousePoint.Y - eclipseCenterY, 2)
                    * Math.Pow(insideEclipseWidth / insideEclipseHeight, 2), 0.5);
                double distance2 = Math.Pow(Math.Pow((mousePoint.X - eclipseCenterX) * insideEclipseHeight / insideEclipseWidth, 2) + Math.Pow(mousePoint.Y - eclipseCenterY, 2), 0.5);
                // Each axis is held at or above the inner value. Example: inner X 0.3 and a mouse
                // giving 0.25 keep outer X at 0.3.
                _viewModel.TiltShiftOvalOutsideValueX = (distance1 / previewCanvas.ActualWidth) < _viewModel.TiltShiftOvalInsideValueX ? _viewModel.TiltShiftOvalInsideValueX : (distance1 / previewCanvas.ActualWidth);
                _viewModel.TiltShiftOvalOutsideValueY = (distance2 / previewCanvas.ActualHeight) < _viewModel.TiltShiftOvalInsideValueY ? _viewModel.TiltShiftOvalInsideValueY : (distance2 / previewCanvas.ActualHeight);
            }
        }

        /// <summary>
        /// Drags an inner tilt-shift line (up or down copy). DistanceA becomes the line's distance
        /// from the center handle as a fraction of the canvas height, and DistanceB is scaled to
        /// keep its ratio to DistanceA.
        /// </summary>
        private void lineInsideLine_MouseMove(object sender, MouseEventArgs e)
        {
            CheckTiltShiftLineCursor(sender);
            if (isMouseCaptured && sender == capturedElement)
            {
                FrameworkElement center = _view.FindName("LineCenter") as FrameworkElement;
                // Taken in "LineCenter" coordinates and shifted to its middle, so Y is the
                // distance along that element's own vertical axis and follows any transform
                // applied to it.
                Point mousePoint = Mouse.GetPosition(center);
                mousePoint.X -= (center.ActualWidth / 2);
                mousePoint.Y -= (center.ActualHeight / 2);
                FrameworkElement previewCanvas = _view.FindName("TiltShiftLineCanvas") as FrameworkElement;
                // Distances closer than half the center handle's height are raised to that half
                // height. Example: handle 20 high and y = -4 give 10, so the line cannot fall
                // inside the handle.
                if (Math.Abs(mousePoint.Y) < (center.ActualHeight / 2))
                {
                    mousePoint.Y = center.ActualHeight / 2;
                }
                double distanceA = Math.Abs(mousePoint.Y) / previewCanvas.ActualHeight;
                // Uses the old DistanceA, so it must run before DistanceA is written. Example:
                // canvas 300 high, |y| 60 gives A = 0.2; old A 0.1 and B 0.3 give B = 0.6.
                double distanceB = _viewModel.TiltShiftDistanceB * distanceA / _viewModel.TiltShiftDistanceA;
                _viewModel.TiltShiftDistanceA = distanceA;
                _viewModel.TiltShiftDistanceB = distanceB;
            }
        }

        /// <summary>
        /// Drags an outer tilt-shift line. DistanceB follows the mouse but never goes below
        /// DistanceA, and TiltShiftOvalInsideValueX is then set from DistanceA,
        /// TiltShiftOvalOutsideValueX and the new DistanceB.
        /// </summary>
        private void lineOutsideLine_MouseMove(object sender, MouseEventArgs e)
        {
            CheckTiltShiftLineCursor(sender);
            if (isMouseCaptured && sender == capturedElement)
            {
                FrameworkElement center = _view.FindName("LineCenter") as FrameworkElement;
                Point mousePoint = Mouse.GetPosition(center);
                mousePoint.X -= (center.ActualWidth / 2);
                mousePoint.Y -= (center.ActualHeight / 2);
                FrameworkElement previewCanvas = _view.FindName("TiltShiftLineCanvas") as FrameworkElement;
                if (Math.Abs(mousePoint.Y) < (center.ActualHeight / 2))
                {
                    mousePoint.Y = center.ActualHeight / 2;
                }
                double distanceB = Math.Abs(mousePoint.Y) / previewCanvas.ActualHeight;
                if (distanceB < _viewModel.TiltShiftDistanceA)
                {
                    distanceB = _viewModel.TiltShiftDistanceA;
                }
                // Example: DistanceA 0.2, outside X 0.5 and new DistanceB 0.4 set
                // TiltShiftOvalInsideValueX to 0.25.
                double distanceA = _viewModel.TiltShiftDistanceA * _viewModel.TiltShiftOvalOutsideValueX / distanceB;
                _viewModel.TiltShiftDistanceB = distanceB;
                _viewModel.TiltShiftOvalInsideValueX = distanceA;
            }
        }

        /// <summary>
        /// Mouse-down on a tilt-shift rotation line: the shared capture and undo step, then the
        /// first reference point for measuring the angle.
        /// </summary>
        private void tiltShiftLine_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TiltShift_CommonMouseLeftButtonDown(sender, e);

            FrameworkElement previewCanvas = _view.FindName("ItemPreview") as FrameworkElement;
            startPoint = Mouse.GetPosition(previewCanvas);
        }

        /// <summary>
        /// While hovering, sets a rotate cursor that matches which end of which line is under the
        /// mouse. While captured, rotates TiltShiftAngle by the angle swept around the oval center.
        /// </summary>
        private void tiltShiftLine_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement line = sender as FrameworkElement;
            // The cursor direction starts from the item rotation plus the tilt-shift angle.
            // "EllipseXLine" and "LineXLine" add 90 on the right half and 270 on the left, and
            // "EllipseYLine" adds 180 on the lower half and nothing on the upper.
            double rotation = _viewModel.RotationValue + _viewModel.TiltShiftAngle;
            if (line.Name == "EllipseXLine")
            {
                FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
                Point mousePoint = Mouse.GetPosition(center);
                mousePoint.X -= (center.ActualWidth / 2);
                mousePoint.Y -= (center.ActualHeight / 2);
                if (mousePoint.X >= 0)
                {
                    rotation += 90;
                }
                else
                {
                    rotation += 270;
                }
            }
            else if (line.Name == "EllipseYLine")
            {
                FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
                Point mousePoint = Mouse.GetPosition(center);
                mousePoint.X -= (center.ActualWidth / 2);
                mousePoint.Y -= (center.ActualHeight / 2);
                if (mousePoint.Y >= 0)
                {
                    rotation += 180;
                }
            }
            else if (line.Name == "LineXLine")
            {
                FrameworkElement center = _view.FindName("LineCenter") as FrameworkElement;
                Point mousePoint = Mouse.GetPosition(center);
                mousePoint.X -= (center.ActualWidth / 2);
                mousePoint.Y -= (center.ActualHeight / 2);
                if (mousePoint.X >= 0)
                {
                    rotation += 90;
                }
                else
                {
                    rotation += 270;
                }
            }
            // Maps any angle into 0 to under 360, negative ones included. Example: -30 gives 330
            // and 400 gives 40.
            double normalizedRotation = ((rotation % 360) + 360) % 360;
            ((FrameworkElement)sender).Cursor = GetRotateCursor(normalizedRotation);
            if (isMouseCaptured && sender == capturedElement)
            {
                FrameworkElement previewCanvas = _view.FindName("ItemPreview") as FrameworkElement;
                Point endP = Mouse.GetPosition(previewCanvas);
                // The oval center in "ItemPreview" pixels, the same space as startPoint, so
                // CountAngle compares matching coordinates.
                Point center = new Point(_viewModel.TiltShiftOvalCenterValueX * previewCanvas.ActualWidth, _viewModel.TiltShiftOvalCenterValueY * previewCanvas.ActualHeight);
                double angle = CountAngle(center, startPoint, endP);
                // The sum is brought back into 0 to under 360. Example: 350 plus 20 gives 10.
                _viewModel.TiltShiftAngle = ((_viewModel.TiltShiftAngle + angle) % 360 + 360) % 360;
                startPoint = endP;
            }
        }

        /// <summary>
        /// Moves the tilt-shift center (ellipse or line) to the mouse, held inside the inner
        /// canvas, which is taken to be centered in "ItemPreview". The position is stored as
        /// fractions of the preview size.
        /// </summary>
        private void tiltShiftCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement previewCanvas = _view.FindName("ItemPreview") as FrameworkElement;
            Point mousePoint = Mouse.GetPosition(previewCanvas);
            FrameworkElement innerCanvas = _view.FindName("InnerCanvas") as FrameworkElement;
            // The margin on each side is half the size difference. Example: preview 400 wide and
            // inner 300 wide give diffX 50, so X stays in [50,350]; a mouse X of 20 becomes 50 and
            // is stored as 0.125.
            double diffX = Math.Abs(previewCanvas.ActualWidth - innerCanvas.ActualWidth) / 2;
            double diffY = Math.Abs(previewCanvas.ActualHeight - innerCanvas.ActualHeight) / 2;
            if (mousePoint.X < diffX)
            {
                mousePoint.X = diffX;
            }
            if (mousePoint.X > previewCanvas.ActualWidth - diffX)
            {
                mousePoint.X = previewCanvas.ActualWidth - diffX;
            }
            if (mousePoint.Y < diffY)
            {
                mousePoint.Y = diffY;
            }
            if (mousePoint.Y > previewCanvas.ActualHeight - diffY)
            {
                mousePoint.Y = previewCanvas.ActualHeight - diffY;
            }
            _viewModel.TiltShiftOvalCenterValueX = mousePoint.X / previewCanvas.ActualWidth;
            _viewModel.TiltShiftOvalCenterValueY = mousePoint.Y / previewCanvas.ActualHeight;
        }

        /// <summary>
        /// Opens one undo unit for any tilt-shift thumb drag. The tilt-shift handlers have no
        /// license or easy-mode gate.
        /// </summary>
        private void TiltShiftUI_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (_viewModel.History != null)
            {
                _viewModel.History.Start("UndoUnit_TiltShiftDragStarted", new ActionUndoUnit<TimelineRange>(
                EditingViewSolution.OnEffectPropertiesChanged,
                new TimelineRange(_viewModel.Model.StartTime, _viewModel.Model.Duration)), true);
            }
        }

        /// <summary>
        /// Commits the unit opened by TiltShiftUI_DragStarted.
        /// </summary>
        private void TiltShiftUI_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_viewModel.History != null)
            {
                _viewModel.History.Commit();
            }
        }

        /// <summary>
        /// Left ellipse handle: sets the inner X from how far left of the center handle the mouse
        /// is, and scales the outer X by the same factor so the gap between the two ellipses keeps
        /// its proportion.
        /// </summary>
        private void ellipseLeftCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            Point mousePoint = Mouse.GetPosition(center);
            // Positive X is on or right of the handle's left edge, so it is held at 0 and the
            // inner X cannot drop below half the handle width.
            if (mousePoint.X > 0)
            {
                mousePoint.X = 0;
            }
            FrameworkElement previewCanvas = _view.FindName("ItemPreview") as FrameworkElement;
            // Adding half the handle width measures from the handle's middle. Example: handle 20
            // wide, mouse X -90 and canvas 400 give (90+10)/400 = 0.25; an old value of 0.2 gives
            // a factor of 1.25, so outer 0.4 becomes 0.5.
            double insideValueX = (Math.Abs(mousePoint.X) + center.ActualWidth / 2) / previewCanvas.ActualWidth;
            double ratio = insideValueX / _viewModel.TiltShiftOvalInsideValueX;
            double outsideValueX = _viewModel.TiltShiftOvalOutsideValueX * ratio;
            _viewModel.TiltShiftOvalInsideValueX = insideValueX;
            _viewModel.TiltShiftOvalOutsideValueX = outsideValueX;
        }

        /// <summary>
        /// Top ellipse handle: the same as the left handle, applied to Y with the handle height.
        /// </summary>
        private void ellipseTopCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            Point mousePoint = Mouse.GetPosition(center);
            if (mousePoint.Y > 0)
            {
                mousePoint.Y = 0;
            }
            FrameworkElement previewCanvas = _view.FindName("ItemPreview") as FrameworkElement;
            double insideValueY = (Math.Abs(mousePoint.Y) + center.ActualHeight / 2) / previewCanvas.ActualHeight;
            double ratio = insideValueY / _viewModel.TiltShiftOvalInsideValueY;
            double outsideValueY = _viewModel.TiltShiftOvalOutsideValueY * ratio;
            _viewModel.TiltShiftOvalInsideValueY = insideValueY;
            _viewModel.TiltShiftOvalOutsideValueY = outsideValueY;
        }

        /// <summary>
        /// Right ellipse handle: the mouse X is held at least at the handle's width, then half the
        /// width is taken off to measure from the middle. Example: X 110, width 20, canvas 400 give
        /// 100/400 = 0.25; the outer X scales by the same factor.
        /// </summary>
        private void ellipseRightCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            Point mousePoint = Mouse.GetPosition(center);
            if (mousePoint.X < center.ActualWidth)
            {
                mousePoint.X = center.ActualWidth;
            }
            FrameworkElement previewCanvas = _view.FindName("ItemPreview") as FrameworkElement;
            double insideValueX = (Math.Abs(mousePoint.X) - center.ActualWidth / 2) / previewCanvas.ActualWidth;
            double ratio = insideValueX / _viewModel.TiltShiftOvalInsideValueX;
            double outsideValueX = _viewModel.TiltShiftOvalOutsideValueX * ratio;
            _viewModel.TiltShiftOvalInsideValueX = insideValueX;
            _viewModel.TiltShiftOvalOutsideValueX = outsideValueX;
        }

        /// <summary>
        /// Bottom ellipse handle: the mouse Y is held at least at the handle's height, a half-size
        /// term is taken off, and the result over the canvas height is the new inner Y; the outer Y
        /// scales by the same factor.
        /// </summary>
        private void ellipseDownCenter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement center = _view.FindName("EllipseCenter") as FrameworkElement;
            Point mousePoint = Mouse.GetPosition(center);
            if (mousePoint.Y < center.ActualHeight)
            {
                mousePoint.Y = center.ActualHeight;
            }
            FrameworkElement previewCanvas = _view.FindName("ItemPreview") as FrameworkElement;
            double insideValueY = (Math.Abs(mousePoint.Y) - center.ActualWidth / 2) / previewCanvas.ActualHeight;
            double ratio = insideValueY / _viewModel.TiltShiftOvalInsideValueY;
            double outsideValueY = _viewModel.TiltShiftOvalOutsideValueY * ratio;
            _viewModel.TiltShiftOvalInsideValueY = insideValueY;
            _viewModel.TiltShiftOvalOutsideValueY = outsideValueY;
        }

        /// <summary>
        /// Chooses a two-headed resize cursor from the mouse direction around the ellipse center
        /// plus the combined rotation. Atan of the slope only gives -90 to 90, so opposite sides
        /// get the same cursor, which suits two-way arrows. Example: mouse straight right with no
        /// rotation gives 0 and SizeWE.
        /// </summary>
        private void CheckTiltShiftEllipseCursor(object sender, FrameworkElement center)
        {
            double rotation = _viewModel.RotationValue + _viewModel.TiltShiftAngle;
            Point mousePoint = Mouse.GetPosition(center);
            mousePoint.X -= center.ActualWidth / 2;
            mousePoint.Y -= center.ActualHeight / 2;
            double slope = mousePoint.Y / mousePoint.X;
            double angle = ((rotation + Math.Atan(slope) * 180 / Math.PI) % 360 + 360) % 360;
            ((FrameworkElement)sender).Cursor = GetResizeCursor(angle);
        }

        /// <summary>
        /// Line handles move across the line, so 90 is added. Example: no rotation gives 90, sector
        /// 2, and SizeNS.
        /// </summary>
        private void CheckTiltShiftLineCursor(object sender)
        {
            double rotation = _viewModel.RotationValue + _viewModel.TiltShiftAngle + 90;
            double normalizedRotation = ((rotation % 360) + 360) % 360;
            ((FrameworkElement)sender).Cursor = GetResizeCursor(normalizedRotation);
        }

        #region Snap methods
        /// <summary>
        /// True when the two values differ by at most DMIN; used to group candidates with the same
        /// offset.
        /// </summary>
        private bool DoubleEquals(double value1, double value2)
        {
            return (Math.Abs(value1 - value2) <= DMIN);
        }

        /// <summary>
        /// Tries the item's top edge, center and bottom edge at the current drag offset against the
        /// horizontal targets. It keeps the smallest correction, and every source whose correction
        /// equals it, so several guide lines can show at once. Returns null when nothing is within
        /// HorSnapPixel.
        /// </summary>
        private ObjectSnapGroup CalHorObjectSnap(double moveOffset)
        {
            double topLine = _oriRect.Top + moveOffset;
            double centerLine = _oriRect.Top + _oriRect.Height / 2 + moveOffset;
            double bottomLine = _oriRect.Bottom + moveOffset;
            // A start value of 11, one above the limit, means "no snap yet"; any real candidate is
            // at most 10 away.
            double minOffset = HorSnapPixel + 1;

            PositionSnapGroup topSnapGroup = CalHorPositionSnap(topLine, _horSnapPositions);
            if (topSnapGroup != null && topSnapGroup.SnapGroup.Count > 0)
            {
                topSnapGroup.SourceType = SnapSourceType.Top;
                if (Math.Abs(topSnapGroup.Offset) < Math.Abs(minOffset))
                    minOffset = topSnapGroup.Offset;
            }

            PositionSnapGroup centerSnapGroup = CalHorPositionSnap(centerLine, _horSnapPositions);
            if (centerSnapGroup != null && centerSnapGroup.SnapGroup.Count > 0)
            {
                centerSnapGroup.SourceType = SnapSourceType.Center;
                if (Math.Abs(centerSnapGroup.Offset) < Math.Abs(minOffset))
                    minOffset = centerSnapGroup.Offset;
            }

            PositionSnapGroup bottomSnapGroup = CalHorPositionSnap(bottomLine, _horSnapPositions);
            if (bottomSnapGroup != null && bottomSnapGroup.SnapGroup.Count > 0)
            {
                bottomSnapGroup.SourceType = SnapSourceType.Bottom;
                if (Math.Abs(bottomSnapGroup.Offset) < Math.Abs(minOffset))
                    minOffset = bottomSnapGroup.Offset;
            }

            if (minOffset > HorSnapPixel)
                return null;

            ObjectSnapGroup group = new ObjectSnapGroup();
            // Offsets are compared with their signs, so a source at +3 and another at -3 do not
            // both join. Example: top edge 3 below one target and bottom edge 3 below another both
            // join with SnapOffset +3.
            if (topSnapGroup != null && DoubleEquals(minOffset, topSnapGroup.Offset))
                group.SnapPosition.Add(topSnapGroup);
            if (centerSnapGroup != null && DoubleEquals(minOffset, centerSnapGroup.Offset))
                group.SnapPosition.Add(centerSnapGroup);
            if (bottomSnapGroup != null && DoubleEquals(minOffset, bottomSnapGroup.Offset))
                group.SnapPosition.Add(bottomSnapGroup);
            group.SnapOffset = minOffset;
            return group;
        }

        /// <summary>
        /// Finds the target Y nearest to position within HorSnapPixel, then groups every target at
        /// that same signed offset. Example: position 97 and targets at 100, 100 and 105 give
        /// offset +3, both 100 targets, and Position 100.
        /// </summary>
        private PositionSnapGroup CalHorPositionSnap(double position, List<SnapPosition> horPosition)
        {
            // An empty target list means no snap for this source.
            if (horPosition.Count <= 0)
                return null;

            double minOffset = HorSnapPixel + 1;
            foreach (var hor in horPosition)
            {
                // The strict "less than" keeps the first target found when distances tie; the
                // second loop then collects every tied target.
                double diffValue = Math.Abs(position - hor.StartPoint.Y);
                if (diffValue <= HorSnapPixel && diffValue < Math.Abs(minOffset))
                    minOffset = hor.StartPoint.Y - position;
            }
            if (Math.Abs(minOffset) > HorSnapPixel)
                return null;

            PositionSnapGroup snapGroup = new PositionSnapGroup();
            foreach (var hor in horPosition)
            {
                double t = hor.StartPoint.Y - position;
                if (DoubleEquals(t, minOffset))
                    snapGroup.SnapGroup.Add(hor);
            }

            // Position is the snapped coordinate and Offset is what the caller adds to the drag.
            snapGroup.Position = position + minOffset;
            snapGroup.Offset = minOffset;
            return snapGroup;
        }

        /// <summary>
        /// Vertical version of CalHorObjectSnap: tests the left edge, center and right edge against
        /// X targets, with the same tie and sentinel rules.
        /// </summary>
        private ObjectSnapGroup CalVerObjectSnap(double moveOffset)
        {
            double leftLine = _oriRect.Left + moveOffset;
            double centerLine = _oriRect.Left + _oriRect.Width / 2 + moveOffset;
            double rightLine = _oriRect.Right + moveOffset;
            double minOffset = VerSnapPixel + 1;

            PositionSnapGroup leftSnapGroup = CalVerPositionSnap(leftLine, _verSnapPositions);
            if (leftSnapGroup != null && leftSnapGroup.SnapGroup.Count > 0)
            {
                leftSnapGroup.SourceType = SnapSourceType.Left;
                if (Math.Abs(leftSnapGroup.Offset) < Math.Abs(minOffset))
                    minOffset = leftSnapGroup.Offset;
            }

            PositionSnapGroup centerSnapGroup = CalVerPositionSnap(centerLine, _verSnapPositions);
            if (centerSnapGroup != null && centerSnapGroup.SnapGroup.Count > 0)
            {
                centerSnapGroup.SourceType = SnapSourceType.Center;
                if (Math.Abs(centerSnapGroup.Offset) < Math.Abs(minOffset))
                    minOffset = centerSnapGroup.Offset;
            }

            PositionSnapGroup rightSnapGroup = CalVerPositionSnap(rightLine, _verSnapPositions);
            if (rightSnapGroup != null && rightSnapGroup.SnapGroup.Count > 0)
            {
                rightSnapGroup.SourceType = SnapSourceType.Right;
                if (Math.Abs(rightSnapGroup.Offset) < Math.Abs(minOffset))
                    minOffset = rightSnapGroup.Offset;
            }

            if (minOffset > VerSnapPixel)
                return null;

            ObjectSnapGroup group = new ObjectSnapGroup();
            if (leftSnapGroup != null && DoubleEquals(minOffset, leftSnapGroup.Offset))
                group.SnapPosition.Add(leftSnapGroup);
            if (centerSnapGroup != null && DoubleEquals(minOffset, centerSnapGroup.Offset))
                group.SnapPosition.Add(centerSnapGroup);
            if (rightSnapGroup != null && DoubleEquals(minOffset, rightSnapGroup.Offset))
                group.SnapPosition.Add(rightSnapGroup);
            group.SnapOffset = minOffset;
            return group;
        }

        /// <summary>
        /// Vertical version of CalHorPositionSnap, matching targets by StartPoint.X within
        /// VerSnapPixel.
        /// </summary>
        private PositionSnapGroup CalVerPositionSnap(double position, List<SnapPosition> verPosition)
        {
            if (verPosition.Count <= 0)
                return null;

            double minOffset = VerSnapPixel + 1;
            foreach (var ver in verPosition)
            {
                double diffValue = Math.Abs(position - ver.StartPoint.X);
                if (diffValue <= VerSnapPixel && diffValue < Math.Abs(minOffset))
                    minOffset = ver.StartPoint.X - position;
            }
            if (Math.Abs(minOffset) > VerSnapPixel)
                return null;

            PositionSnapGroup snapGroup = new PositionSnapGroup();
            foreach (var ver in verPosition)
            {
                double t = ver.StartPoint.X - position;
                if (DoubleEquals(t, minOffset))
                    snapGroup.SnapGroup.Add(ver);
            }

            snapGroup.Position = position + minOffset;
            snapGroup.Offset = minOffset;
            return snapGroup;
        }

        /// <summary>
        /// Axis-aligned box in playback coordinates around the four visible corners after the
        /// transforms between the view and the playback grid. For a rotated item the box is bigger
        /// than the item itself.
        /// </summary>
        public Rect GetActualRect()
        {
            Point lt = _view.TranslatePoint(VisibleLeftTop, _playbackView);
            Point lb = _view.TranslatePoint(VisibleLeftBottom, _playbackView);
            Point rt = _view.TranslatePoint(VisibleRightTop, _playbackView);
            Point rb = _view.TranslatePoint(VisibleRightBottom, _playbackView);

            // Each side takes the minimum or maximum over all four corners, so the result does not
            // depend on which corner ends up where after rotation.
            double left = Math.Min(Math.Min(lt.X, lb.X), Math.Min(rb.X, rt.X));
            double right = Math.Max(Math.Max(lt.X, lb.X), Math.Max(rb.X, rt.X));
            double top = Math.Min(Math.Min(lt.Y, lb.Y), Math.Min(rt.Y, rb.Y));
            double bottom = Math.Max(Math.Max(lt.Y, lb.Y), Math.Max(rt.Y, rb.Y));

            return new Rect(new Point(left, top), new Point(right, bottom));
        }

        /// <summary>
        /// Rebuilds the horizontal targets. With object snapping it adds the top edge, center and
        /// bottom edge of every other item that is showing at the current play position. With guide
        /// snapping it adds visible guide lines, safe-area lines when shown, and the top and bottom
        /// of the playback grid.
        /// </summary>
        private void UpdateHorSnapPositions()
        {
            if (_horSnapPositions == null)
            {
                _horSnapPositions = new List<SnapPosition>();
            }
            else
            {
                _horSnapPositions.Clear();
            }
            if (_parent.IsSnapToObject)
            {
                //添加所有元素位置到集合中
                foreach (var item in _parent.PreviewItems)
                {
                    // An item counts when StartTime <= time < EndTime; the item being dragged is
                    // left out by comparing it with _viewModel.
                    long time = _parent.CurrentPlayPosition;
                    if (item != _viewModel && item.StartTime <= time && item.EndTime > time)
                    {
                        Rect rect = item.EventHelper.GetActualRect();
                        SnapPosition hor;
                        //水平上边线
                        hor = new SnapPosition(SnapPositionType.Line);
                        hor.StartPoint = rect.TopLeft;
                        hor.EndPoint = rect.TopRight;
                        // An edge is kept when either end lies inside the playback area.
                        if (PositionTest(hor.StartPoint, hor.EndPoint))
                            _horSnapPositions.Add(hor);

                        //水平中线
                        hor = new SnapPosition(SnapPositionType.Point);
                        // The center is a single point and is kept only when it lies inside the
                        // playback area; it is matched by Y like the edges.
                        hor.StartPoint = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                        if (PositionTest(hor.StartPoint))
                            _horSnapPositions.Add(hor);

                        //水平下边线
                        hor = new SnapPosition(SnapPositionType.Line);
                        hor.StartPoint = rect.BottomLeft;
                        hor.EndPoint = rect.BottomRight;
                        if (PositionTest(hor.StartPoint, hor.EndPoint))
                            _horSnapPositions.Add(hor);
                    }
                }
            }
            if (_parent.IsSnapToGuide)
            {
                //添加水平参考线
                double value;
                SnapPosition position;
                if (_parent.IsGuideLineVisible)
                {
                    foreach (GuideLine guide in _parent.GuideLines)
                    {
                        // Guides whose Type is VERTICAL give Y positions here. Example: height 450
                        // and Position 0.5 give a target at 225.
                        if (guide.Type == GuideLineType.VERTICAL)
                        {
                            value = _playbackView.ActualHeight * guide.Position;
                            position = new SnapPosition(SnapPositionType.GuideLine);
                            position.StartPoint = new Point(0, value);
                            _horSnapPositions.Add(position);
                        }
                    }
                }
                if (_parent.IsSafeAreaVisible)
                {
                    // Safe-area targets sit at 5, 95, 10 and 90 percent of the height. Example:
                    // height 400 gives 20, 380, 40 and 360.
                    value = _playbackView.ActualHeight * 0.05;
                    position = new SnapPosition(SnapPositionType.GuideLine);
                    position.StartPoint = new Point(0, value);
                    _horSnapPositions.Add(position);
                    value = _playbackView.ActualHeight * 0.95;
                    position = new SnapPosition(SnapPositionType.GuideLine);
                    position.StartPoint = new Point(0, value);
                    _horSnapPositions.Add(position);
                    value = _playbackView.ActualHeight * 0.1;
                    position = new SnapPosition(SnapPositionType.GuideLine);
                    position.StartPoint = new Point(0, value);
                    _horSnapPositions.Add(position);
                    value = _playbackView.ActualHeight * 0.9;
                    position = new SnapPosition(SnapPositionType.GuideLine);
                    position.StartPoint = new Point(0, value);
                    _horSnapPositions.Add(position);
                }
                // The top and bottom of the playback grid are added whenever guide snapping is on,
                // whatever the visibility switches say.
                value = 0;
                position = new SnapPosition(SnapPositionType.GuideLine);
                position.StartPoint = new Point(0, value);
                _horSnapPositions.Add(position);
                value = _playbackView.ActualHeight;
                position = new SnapPosition(SnapPositionType.GuideLine);
                position.StartPoint = new Point(0, value);
                _horSnapPositions.Add(position);
            }
        }

        /// <summary>
        /// Vertical version of UpdateHorSnapPositions: left edge, center and right edge of other
        /// items, guides whose Type is HORIZONTAL turned into X positions, safe-area lines as
        /// fractions of the width, and the left and right of the grid.
        /// </summary>
        private void UpdateVerSnapPositions()
        {
            if (_verSnapPositions == null)
            {
                _verSnapPositions = new List<SnapPosition>();
            }
            else
            {
                _verSnapPositions.Clear();
            }
            if (_parent.IsSnapToObject)
            {
                //添加所有元素位置到集合中
                foreach (var item in _parent.PreviewItems)
                {
                    long time = _parent.CurrentPlayPosition;
                    if (item != _viewModel && item.StartTime <= time && item.EndTime > time)
                    {
                        Rect rect = item.EventHelper.GetActualRect();
                        SnapPosition ver;
                        //垂直左边线
                        ver = new SnapPosition(SnapPositionType.Line);
                        ver.StartPoint = rect.TopLeft;
                        ver.EndPoint = rect.BottomLeft;
                        if (PositionTest(ver.StartPoint, ver.EndPoint))
                            _verSnapPositions.Add(ver);

                        //垂直中线
                        ver = new SnapPosition(SnapPositionType.Point);
                        ver.StartPoint = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                        if (PositionTest(ver.StartPoint))
                            _verSnapPositions.Add(ver);

                        //垂直右边线
                        ver = new SnapPosition(SnapPositionType.Line);
                        ver.StartPoint = rect.TopRight;
                        ver.EndPoint = rect.BottomRight;
                        if (PositionTest(ver.StartPoint, ver.EndPoint))
                            _verSnapPositions.Add(ver);
                    }
                }
            }
            if (_parent.IsSnapToGuide)
            {
                //添加垂直参考线
                double value;
                SnapPosition position;
                if (_parent.IsGuideLineVisible)
                {
                    foreach (GuideLine guide in _parent.GuideLines)
                    {
                        if (guide.Type == GuideLineType.HORIZONTAL)
                        {
                            value = _playbackView.ActualWidth * guide.Position;
                            position = new SnapPosition(SnapPositionType.GuideLine);
                            position.StartPoint = new Point(value, 0);
                            _verSnapPositions.Add(position);
                        }
                    }
                }
                if (_parent.IsSafeAreaVisible)
                {
                    value = _playbackView.ActualWidth * 0.05;
                    position = new SnapPosition(SnapPositionType.GuideLine);
                    position.StartPoint = new Point(value, 0);
                    _verSnapPositions.Add(position);
                    value = _playbackView.ActualWidth * 0.95;
                    position = new SnapPosition(SnapPositionType.GuideLine);
                    position.StartPoint = new Point(value, 0);
                    _verSnapPositions.Add(position);
                    value = _playbackView.ActualWidth * 0.1;
                    position = new SnapPosition(SnapPositionType.GuideLine);
                    position.StartPoint = new Point(value, 0);
                    _verSnapPositions.Add(position);
                    value = _playbackView.ActualWidth * 0.9;
                    position = new SnapPosition(SnapPositionType.GuideLine);
                    position.StartPoint = new Point(value, 0);
                    _verSnapPositions.Add(position);
                }
                value = 0;
                position = new SnapPosition(SnapPositionType.GuideLine);
                position.StartPoint = new Point(value, 0);
                _verSnapPositions.Add(position);
                value = _playbackView.ActualWidth;
                position = new SnapPosition(SnapPositionType.GuideLine);
                position.StartPoint = new Point(value, 0);
                _verSnapPositions.Add(position);
            }
        }
        
        /// <summary>
        /// Inclusive test against the playback area, from 0 to ActualWidth and from 0 to
        /// ActualHeight.
        /// </summary>
        private bool PositionTest(Point point)
        {
            return (point.X >= 0 && point.X <= _playbackView.ActualWidth
                && (point.Y >= 0 && point.Y <= _playbackView.ActualHeight));
        }
        /// <summary>
        /// A segment passes when either end is inside; a segment that only crosses the area with
        /// both ends outside is left out.
        /// </summary>
        private bool PositionTest(Point start, Point end)
        {
            return (PositionTest(start) || PositionTest(end));
        }
        /// <summary>
        /// SnapLine version of the two-point test.
        /// </summary>
        private bool PositionTest(SnapLine line)
        {
            return PositionTest(line.StartPoint, line.EndPoint);
        }
        /// <summary>
        /// Holds both Y ends of a vertical line inside the playback height and leaves X alone.
        /// Example: height 400 turns -20 to 450 into 0 to 400.
        /// </summary>
        private void CutVerSnapLine(SnapLine line)
        {
            double x = line.StartPoint.X;
            double startY = line.StartPoint.Y;
            double endY = line.EndPoint.Y;
            startY = Math.Min(_playbackView.ActualHeight, Math.Max(0, startY));
            endY = Math.Min(_playbackView.ActualHeight, Math.Max(0, endY));
            line.StartPoint = new Point(x, startY);
            line.EndPoint = new Point(x, endY);
        }
        /// <summary>
        /// Holds both X ends of a horizontal line inside the playback width and leaves Y alone.
        /// </summary>
        private void CutHorSnapLine(SnapLine line)
        {
            double y = line.StartPoint.Y;
            double startX = line.StartPoint.X;
            double endX = line.EndPoint.X;
            startX = Math.Min(_playbackView.ActualWidth, Math.Max(0, startX));
            endX = Math.Min(_playbackView.ActualWidth, Math.Max(0, endX));
            line.StartPoint = new Point(startX, y);
            line.EndPoint = new Point(endX, y);
        }
        #endregion

        #region Geometry
        /// <summary>
        /// Turns the unrotated left corner X into a horizontal scale, with the right side held by
        /// the anchor. With anchor fraction a and distance delta from the anchor, the full width is
        /// |delta / a|, and the result is that width over the playback width.
        /// </summary>
        private double HorizontalScaleToLeft(double x)
        {
            //处理之前被InnerCanvas偏移量
            if (_innerView != null)
                x = x - (double)_innerView.GetValue(Canvas.LeftProperty);
            double delta = x - _centerPoint.X;
            // An anchor of 0 sits on the left edge, so no left distance can set a width; the
            // method returns -1.
            if (_viewModel.AnchorPointValueX != 0) //防止被0除
            {
                //处理_AnchorPointValueX在左边时delta小于0的问题，使计算后的value-_AnchorPointValueX为正
                if (_viewModel.AnchorPointValueX > 0)
                    delta = Math.Min(0, delta);
                else
                    delta = Math.Max(0, delta);

                // Example: anchor 0.5, the left corner 100 pixels left of the anchor (delta -100),
                // playback 800 wide give |-100 / 0.5| / 800 = 0.25. A corner dragged past the
                // anchor is held to delta 0 and gives 0.
                double v = Math.Abs(delta / _viewModel.AnchorPointValueX * (_viewModel.AnchorPointValueX - 1) - delta) / _playbackView.ActualWidth;
                // When both the current scale and the new value are within DMIN of zero, the
                // method returns -1 so DoScale does nothing.
                if (!(Math.Abs(_viewModel.ScaleHorizontal) < DMIN && Math.Abs(v) < DMIN))
                    return v;
            }
            return -1;
        }

        /// <summary>
        /// Vertical version of HorizontalScaleToLeft for the top corner. Example: anchor Y 0.5, top
        /// 75 pixels above the anchor, playback 450 high give 150/450, about 0.333.
        /// </summary>
        private double VerticalScaleToTop(double y)
        {
            //处理之前被InnerCanvas的偏移量
            if (_innerView != null)
                y = y - (double)_innerView.GetValue(Canvas.TopProperty);
            // Taking off the inset turns the visible top into the view's real top before measuring
            // from the anchor.
            double delta = y - _centerPoint.Y;
            if (_viewModel.AnchorPointValueY != 0) //防止被0除
            {
                //处理_AnchorPointValueX在上面时delta小于0的问题，使计算后的value-_AnchorPointValueX为正
                if (_viewModel.AnchorPointValueY > 0)
                    delta = Math.Min(0, delta);
                else
                    delta = Math.Max(0, delta);

                double v = Math.Abs(delta / _viewModel.AnchorPointValueY * (_viewModel.AnchorPointValueY - 1) - delta) / _playbackView.ActualHeight;
                if (!(Math.Abs(_viewModel.ScaleVertical) < DMIN && Math.Abs(v) < DMIN))
                    return v;
            }
            return -1;
        }

        /// <summary>
        /// Turns the unrotated right corner X into a horizontal scale, with the left side held by
        /// the anchor. The full width works out to |delta / (1 - a)|, and an anchor of 1, on the
        /// right edge, returns -1.
        /// </summary>
        private double HorizontalScaleToRight(double x)
        {
            //处理之前被InnerCanvas偏移量
            if (_innerView != null)
                x = x + (double)_innerView.GetValue(Canvas.LeftProperty);
            double delta = x - _centerPoint.X;
            if (_viewModel.AnchorPointValueX != 1) //防止被0除
            {
                //处理_AnchorPointValueX在右边时delta小于0的问题，使计算后的value-_AnchorPointValueX为正
                if (_viewModel.AnchorPointValueX > 1)
                    delta = Math.Min(0, delta);
                else
                    delta = Math.Max(0, delta);

                // Example: anchor 0.25, right corner 300 pixels right of the anchor, playback 800
                // wide. t is -100, |300 - (-100)| is 400, and 400/800 gives 0.5.
                double t = delta / (_viewModel.AnchorPointValueX - 1) * _viewModel.AnchorPointValueX;
                double v = Math.Abs(delta - t) / _playbackView.ActualWidth;
                if (!(Math.Abs(_viewModel.ScaleHorizontal) < DMIN && Math.Abs(v) < DMIN))
                    return v;
            }
            return -1;
        }

        /// <summary>
        /// Vertical version of HorizontalScaleToRight for the bottom corner, with an anchor Y of 1
        /// returning -1.
        /// </summary>
        private double VerticalScaleToBottom(double y)
        {
            //处理之前被InnerCanvas偏移量
            if (_innerView != null)
                y = y + (double)_innerView.GetValue(Canvas.TopProperty);
            double delta = y - _centerPoint.Y;
            if (_viewModel.AnchorPointValueY != 1) //防止被0除
            {
                //处理_AnchorPointValueX在下面时delta小于0的问题，使计算后的value-_AnchorPointValueX为正
                if (_viewModel.AnchorPointValueY > 1)
                    delta = Math.Min(0, delta);
                else
                    delta = Math.Max(0, delta);

                double t = delta / (_viewModel.AnchorPointValueY - 1) * _viewModel.AnchorPointValueY;
                double v = Math.Abs(delta - t) / _playbackView.ActualHeight;
                if (!(Math.Abs(_viewModel.ScaleVertical) < DMIN && Math.Abs(v) < DMIN))
                    return v;
            }
            return -1;
        }

        /// <summary>
        /// Applies the helper results, skipping the -1 "no value" result. With proportional scaling
        /// only the vertical value is used, and it goes to SetScaleX alone.
        /// </summary>
        private void DoScale(double hor, double ver)
        {
            if (_viewModel.ScaleIsProportion)
            {
                double toScale = ver;
                if (toScale >= 0)
                {
                    _viewModel.SetScaleX(toScale);
                }
            }
            else
            {
                if (hor >= 0)
                {
                    _viewModel.SetScaleX(hor);
                }
                if (ver >= 0)
                {
                    _viewModel.SetScaleY(ver);
                }
            }
        }
        /// <summary>
        /// True when a playback-coordinate point falls inside the item as drawn. The visible
        /// corners and the point are all turned back by the item's rotation around its anchor, then
        /// compared as a plain box with edges counted as inside.
        /// </summary>
        public bool HitTest(Point point)
        {
            Point lt = _view.TranslatePoint(VisibleLeftTop, _playbackView);
            Point rb = _view.TranslatePoint(VisibleRightBottom, _playbackView);
            Point c = _view.TranslatePoint(new Point(_view.ActualWidth * _viewModel.AnchorPointValueX,
                _view.ActualHeight * _viewModel.AnchorPointValueY), _playbackView);
            Point ltNew = TranslateBackPoint(c, lt, _viewModel.RotationValue);
            Point rbNew = TranslateBackPoint(c, rb, _viewModel.RotationValue);
            Point locationNew = TranslateBackPoint(c, point, _viewModel.RotationValue);
            if (locationNew.X >= ltNew.X && locationNew.X <= rbNew.X
                && locationNew.Y >= ltNew.Y && locationNew.Y <= rbNew.Y)
                return true;
            return false;
        }

        /// <summary>
        /// Box test using only view model values measured against relativeTo's size. Width and
        /// height are size times scale times native scale, centered on the position fractions, and
        /// rotation is not applied.
        /// </summary>
        public bool NestPipHitTest(Point point, FrameworkElement relativeTo)
        {
            //本质上是not hit test，但是为了和isPointInElement搭配使用以便统一，故mouse over时情况下返回true
            double width = relativeTo.ActualWidth * _viewModel.ScaleHorizontal * _viewModel.NativeScaleHorizontal;
            double height = relativeTo.ActualHeight * _viewModel.ScaleVertical * _viewModel.NativeScaleVertical;
            // Example: relativeTo 800x450, scale 0.5, native scale 1 and position (0.5,0.5) give a
            // 400x225 box from (200,112.5) to (600,337.5).
            Point center = new Point(relativeTo.ActualWidth * _viewModel.PositionValueX, relativeTo.ActualHeight * _viewModel.PositionValueY);
            Point lt = new Point(center.X - width / 2, center.Y - height / 2);
            Point rb = new Point(center.X + width / 2, center.Y + height / 2);
            if (point.X >= lt.X && point.X <= rb.X
                && point.Y >= lt.Y && point.Y <= rb.Y)
                return true;
            return false;
        }
        /// <summary>
        /// Moves the stored tilt-shift center back inside the inner canvas region, using the same
        /// margins as tiltShiftCenter_DragDelta. It runs when events are attached so the overlay
        /// starts inside the visible area.
        /// </summary>
        private void CheckTiltShiftCenterPointValue()
        {
            FrameworkElement previewCanvas = _view.FindName("ItemPreview") as FrameworkElement;
            System.Windows.Point mousePoint = Mouse.GetPosition(previewCanvas);
            FrameworkElement innerCanvas = _view.FindName("InnerCanvas") as FrameworkElement;
            double diffX = Math.Abs(previewCanvas.ActualWidth - innerCanvas.ActualWidth) / 2;
            double diffY = Math.Abs(previewCanvas.ActualHeight - innerCanvas.ActualHeight) / 2;
            double limitX = previewCanvas.ActualWidth - diffX;
            double limitY = previewCanvas.ActualHeight - diffY;
            // Pixel limits become fractions of the preview size. Example: preview 400 and margin
            // 50 give a range from 0.125 to 0.875.
            double minValueX = diffX / previewCanvas.ActualWidth;
            double maxValueX = limitX / previewCanvas.ActualWidth;
            double minValueY = diffY / previewCanvas.ActualHeight;
            double maxValueY = limitY / previewCanvas.ActualHeight;
            if (_viewModel.TiltShiftOvalCenterValueX < minValueX)
            {
                _viewModel.TiltShiftOvalCenterValueX = minValueX;
            }
            if (_viewModel.TiltShiftOvalCenterValueX > maxValueX)
            {
                _viewModel.TiltShiftOvalCenterValueX = maxValueX;
            }
            if (_viewModel.TiltShiftOvalCenterValueY < minValueY)
            {
                _viewModel.TiltShiftOvalCenterValueY = minValueY;
            }
            if (_viewModel.TiltShiftOvalCenterValueY > maxValueY)
            {
                _viewModel.TiltShiftOvalCenterValueY = maxValueY;
            }
        }

        /// <summary>
        /// Splits the circle into eight 45-degree sectors shifted by 27.5 degrees and picks a
        /// rotate cursor for each. Example: 0 gives sector 0 (top), 90 gives floor(117.5/45) = 2
        /// (right), and 340 gives 367.5 mod 360 = 7.5, which is sector 0.
        /// </summary>
        private System.Windows.Input.Cursor GetRotateCursor(double angle)
        {
            System.Windows.Input.Cursor cursor = System.Windows.Input.Cursors.Arrow;
            // Callers normalize the angle to 0 to under 360, so the index is 0 to 7; any other
            // index leaves the Arrow cursor.
            switch (Convert.ToInt32(Math.Floor((27.5 + angle) % 360 / 45)))
            {
                case 0:
                    cursor = CursorHelper.RotationTop;
                    break;
                case 1:
                    cursor = CursorHelper.RotationRightTop;
                    break;
                case 2:
                    cursor = CursorHelper.RotationRight;
                    break;
                case 3:
                    cursor = CursorHelper.RotationRightBottom;
                    break;
                case 4:
                    cursor = CursorHelper.RotationBottom;
                    break;
                case 5:
                    cursor = CursorHelper.RotationLeftBottom;
                    break;
                case 6:
                    cursor = CursorHelper.RotationLeft;
                    break;
                case 7:
                    cursor = CursorHelper.RotationLeftTop;
                    break;
            }
            return cursor;
        }

        /// <summary>
        /// Same sectors as GetRotateCursor, but opposite sectors share one two-headed cursor.
        /// Example: 45 gives floor(72.5/45) = 1, which is SizeNWSE.
        /// </summary>
        private System.Windows.Input.Cursor GetResizeCursor(double angle)
        {
            System.Windows.Input.Cursor cursor;
            switch (Convert.ToInt32(Math.Floor((27.5 + angle) % 360 / 45)))
            {
                case 0:
                case 4:
                    cursor = CursorHelper.SizeWE;
                    break;
                case 1:
                case 5:
                    cursor = CursorHelper.SizeNWSE;
                    break;
                case 2:
                case 6:
                    cursor = CursorHelper.SizeNS;
                    break;
                case 3:
                case 7:
                    cursor = CursorHelper.SizeNESW;
                    break;
                default:
                    cursor = System.Windows.Input.Cursors.Arrow;
                    break;
            }
            return cursor;
        }

        #endregion

        #region 实现IEventHelper
        /// <summary>
        /// Subscribes every handler on the elements found by name; the element argument is not
        /// used. Missing elements are skipped. Calling this twice without DetachUIEvent subscribes
        /// each handler twice.
        /// </summary>
        public void AttachUIEvent(FrameworkElement element)
        {
            if (_view != null)
            {
                InitializeDragThumb();
                InitializeResizeThumbs();
                InitializeRotateThumbs();
                InitializeTiltShiftEvents();
            }
        }
        /// <summary>
        /// Looks up the same names and removes the same handlers that AttachUIEvent added.
        /// </summary>
        public void DetachUIEvent(FrameworkElement element)
        {
            if (_view != null)
            {
                FinalizeDragThumb();
                FinalizeResizeThumbs();
                FinalizeRotateThumbs();
                FinalizeTiltShiftEvents();
            }
        }
        /// <summary>
        /// The move thumb and the anchor point thumb both use the move handlers, so dragging either
        /// moves the item. Lookup uses FindChildByName, while the tilt-shift parts use FindName.
        /// </summary>
        private void InitializeDragThumb()
        {
            Thumb thumb = _view.FindChildByName("MoveThumb") as Thumb;
            if (thumb != null)
            {
                thumb.DragStarted += dragThumb_DragStarted;
                thumb.DragDelta += dragThumb_DragDelta;
                thumb.DragCompleted += dragThumb_DragCompleted;
            }

            thumb = _view.FindChildByName("AnchorPoint") as Thumb;
            if (thumb != null)
            {
                thumb.DragStarted += dragThumb_DragStarted;
                thumb.DragDelta += dragThumb_DragDelta;
                thumb.DragCompleted += dragThumb_DragCompleted;
            }
        }
        /// <summary>
        /// Each corner has its own start and delta handlers, because they differ in the corner and
        /// the scale helpers used, and all four share one completion handler.
        /// </summary>
        private void InitializeResizeThumbs()
        {
            Thumb leftTopThumb = _view.FindChildByName("LeftTopThumb") as Thumb;
            if (leftTopThumb != null)
            {
                leftTopThumb.DragStarted += leftTop_DragStarted;
                leftTopThumb.DragDelta += leftTop_DragDelta;
                leftTopThumb.DragCompleted += ResizeThumb_DragCompleted;
            }
            Thumb rightTopThumb = _view.FindChildByName("RightTopThumb") as Thumb;
            if (rightTopThumb != null)
            {
                rightTopThumb.DragStarted += rightTop_DragStarted;
                rightTopThumb.DragDelta += rightTop_DragDelta;
                rightTopThumb.DragCompleted += ResizeThumb_DragCompleted;
            }
            Thumb leftBottomThumb = _view.FindChildByName("LeftBottomThumb") as Thumb;
            if (leftBottomThumb != null)
            {
                leftBottomThumb.DragStarted += leftBottom_DragStarted;
                leftBottomThumb.DragDelta += leftBottom_DragDelta;
                leftBottomThumb.DragCompleted += ResizeThumb_DragCompleted;
            }
            Thumb rightBottomThumb = _view.FindChildByName("RightBottomThumb") as Thumb;
            if (rightBottomThumb != null)
            {
                rightBottomThumb.DragStarted += rightBottom_DragStarted;
                rightBottomThumb.DragDelta += rightBottom_DragDelta;
                rightBottomThumb.DragCompleted += ResizeThumb_DragCompleted;
            }
        }
        /// <summary>
        /// All four rotate thumbs use the same handlers, since the angle is measured around the
        /// anchor whichever corner is dragged.
        /// </summary>
        private void InitializeRotateThumbs()
        {
            Thumb leftTopRotateThumb = _view.FindChildByName("LeftTopRotate") as Thumb;
            if (leftTopRotateThumb != null)
            {
                leftTopRotateThumb.DragStarted += RotateThumb_DragStarted;
                leftTopRotateThumb.DragDelta += RotateThumb_DragDelta;
                leftTopRotateThumb.DragCompleted += RotateThumb_DragCompleted;
            }
            Thumb rightTopRotateThumb = _view.FindChildByName("RightTopRotate") as Thumb;
            if (rightTopRotateThumb != null)
            {
                rightTopRotateThumb.DragStarted += RotateThumb_DragStarted;
                rightTopRotateThumb.DragDelta += RotateThumb_DragDelta;
                rightTopRotateThumb.DragCompleted += RotateThumb_DragCompleted;
            }
            Thumb leftBottomRotateThumb = _view.FindChildByName("LeftBottomRotate") as Thumb;
            if (leftBottomRotateThumb != null)
            {
                leftBottomRotateThumb.DragStarted += RotateThumb_DragStarted;
                leftBottomRotateThumb.DragDelta += RotateThumb_DragDelta;
                leftBottomRotateThumb.DragCompleted += RotateThumb_DragCompleted;
            }
            Thumb rightBottomRotateThumb = _view.FindChildByName("RightBottomRotate") as Thumb;
            if (rightBottomRotateThumb != null)
            {
                rightBottomRotateThumb.DragStarted += RotateThumb_DragStarted;
                rightBottomRotateThumb.DragDelta += RotateThumb_DragDelta;
                rightBottomRotateThumb.DragCompleted += RotateThumb_DragCompleted;
            }
        }
        /// <summary>
        /// Clamps the tilt-shift center first, then wires the overlay. Center and ellipse handles
        /// are Thumbs using drag events that open and commit an undo unit. Lines and ellipses use
        /// mouse down, move and up with capture, and each up/down pair of inner or outer lines
        /// shares one move handler.
        /// </summary>
        private void InitializeTiltShiftEvents()
        {
            CheckTiltShiftCenterPointValue();
            Thumb ellipseCenter = _view.FindName("EllipseCenter") as Thumb;
            if (ellipseCenter != null)
            {
                ellipseCenter.DragStarted += TiltShiftUI_DragStarted;
                ellipseCenter.DragDelta += tiltShiftCenter_DragDelta;
                ellipseCenter.DragCompleted += TiltShiftUI_DragCompleted;
            }
            Thumb ellipseLeftCenter = _view.FindName("EllipseLeftCenter") as Thumb;
            if (ellipseLeftCenter != null)
            {
                ellipseLeftCenter.DragStarted += TiltShiftUI_DragStarted;
                ellipseLeftCenter.DragDelta += ellipseLeftCenter_DragDelta;
                ellipseLeftCenter.DragCompleted += TiltShiftUI_DragCompleted;
            }
            Thumb ellipseRightCenter = _view.FindName("EllipseRightCenter") as Thumb;
            if (ellipseRightCenter != null)
            {
                ellipseRightCenter.DragStarted += TiltShiftUI_DragStarted;
                ellipseRightCenter.DragDelta += ellipseRightCenter_DragDelta;
                ellipseRightCenter.DragCompleted += TiltShiftUI_DragCompleted;
            }
            Thumb ellipseTopCenter = _view.FindName("EllipseTopCenter") as Thumb;
            if (ellipseTopCenter != null)
            {
                ellipseTopCenter.DragStarted += TiltShiftUI_DragStarted;
                ellipseTopCenter.DragDelta += ellipseTopCenter_DragDelta;
                ellipseTopCenter.DragCompleted += TiltShiftUI_DragCompleted;
            }
            Thumb ellipseDownCenter = _view.FindName("EllipseDownCenter") as Thumb;
            if (ellipseDownCenter != null)
            {
                ellipseDownCenter.DragStarted += TiltShiftUI_DragStarted;
                ellipseDownCenter.DragDelta += ellipseDownCenter_DragDelta;
                ellipseDownCenter.DragCompleted += TiltShiftUI_DragCompleted;
            }
            FrameworkElement ellipseXLine = _view.FindName("EllipseXLine") as FrameworkElement;
            if (ellipseXLine != null)
            {
                ellipseXLine.MouseLeftButtonDown += tiltShiftLine_MouseLeftButtonDown;
                ellipseXLine.MouseMove += tiltShiftLine_MouseMove;
                ellipseXLine.MouseLeftButtonUp += TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement ellipseYLine = _view.FindName("EllipseYLine") as FrameworkElement;
            if (ellipseYLine != null)
            {
                ellipseYLine.MouseLeftButtonDown += tiltShiftLine_MouseLeftButtonDown;
                ellipseYLine.MouseMove += tiltShiftLine_MouseMove;
                ellipseYLine.MouseLeftButtonUp += TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement ellipseInnerEllipse = _view.FindName("TiltShiftInnerEllipse") as FrameworkElement;
            if (ellipseInnerEllipse != null)
            {
                ellipseInnerEllipse.MouseLeftButtonDown += TiltShift_CommonMouseLeftButtonDown;
                ellipseInnerEllipse.MouseMove += innerEllipse_MouseMove;
                ellipseInnerEllipse.MouseLeftButtonUp += TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement ellipseOutterEllipse = _view.FindName("TiltShiftOutterEllipse") as FrameworkElement;
            if (ellipseOutterEllipse != null)
            {
                ellipseOutterEllipse.MouseLeftButtonDown += TiltShift_CommonMouseLeftButtonDown;
                ellipseOutterEllipse.MouseMove += outterEllipse_MouseMove;
                ellipseOutterEllipse.MouseLeftButtonUp += TiltShift_CommonMouseLeftButtonUp;
            }
            Thumb lineCenter = _view.FindName("LineCenter") as Thumb;
            if (lineCenter != null)
            {
                lineCenter.DragStarted += TiltShiftUI_DragStarted;
                lineCenter.DragDelta += tiltShiftCenter_DragDelta;
                lineCenter.DragCompleted += TiltShiftUI_DragCompleted;
            }
            FrameworkElement lineXLine = _view.FindName("LineXLine") as FrameworkElement;
            if (lineXLine != null)
            {
                lineXLine.MouseLeftButtonDown += tiltShiftLine_MouseLeftButtonDown;
                lineXLine.MouseMove += tiltShiftLine_MouseMove;
                lineXLine.MouseLeftButtonUp += TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement lineInsideUpLine = _view.FindName("LineInsideUpLine") as FrameworkElement;
            if (lineInsideUpLine != null)
            {
                lineInsideUpLine.MouseLeftButtonDown += TiltShift_CommonMouseLeftButtonDown;
                lineInsideUpLine.MouseMove += lineInsideLine_MouseMove;
                lineInsideUpLine.MouseLeftButtonUp += TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement lineInsideDownLine = _view.FindName("LineInsideDownLine") as FrameworkElement;
            if (lineInsideDownLine != null)
            {
                lineInsideDownLine.MouseLeftButtonDown += TiltShift_CommonMouseLeftButtonDown;
                lineInsideDownLine.MouseMove += lineInsideLine_MouseMove;
                lineInsideDownLine.MouseLeftButtonUp += TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement lineOutsideUpLine = _view.FindName("LineOutsideUpLine") as FrameworkElement;
            if (lineOutsideUpLine != null)
            {
                lineOutsideUpLine.MouseLeftButtonDown += TiltShift_CommonMouseLeftButtonDown;
                lineOutsideUpLine.MouseMove += lineOutsideLine_MouseMove;
                lineOutsideUpLine.MouseLeftButtonUp += TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement lineOutsideDownLine = _view.FindName("LineOutsideDownLine") as FrameworkElement;
            if (lineOutsideDownLine != null)
            {
                lineOutsideDownLine.MouseLeftButtonDown += TiltShift_CommonMouseLeftButtonDown;
                lineOutsideDownLine.MouseMove += lineOutsideLine_MouseMove;
                lineOutsideDownLine.MouseLeftButtonUp += TiltShift_CommonMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Removes every handler InitializeTiltShiftEvents added, using the same names and the same
        /// delegates.
        /// </summary>
        private void FinalizeTiltShiftEvents()
        {
            Thumb ellipseCenter = _view.FindName("EllipseCenter") as Thumb;
            if (ellipseCenter != null)
            {
                ellipseCenter.DragStarted -= TiltShiftUI_DragStarted;
                ellipseCenter.DragDelta -= tiltShiftCenter_DragDelta;
                ellipseCenter.DragCompleted -= TiltShiftUI_DragCompleted;
            }
            Thumb ellipseLeftCenter = _view.FindName("EllipseLeftCenter") as Thumb;
            if (ellipseLeftCenter != null)
            {
                ellipseLeftCenter.DragStarted -= TiltShiftUI_DragStarted;
                ellipseLeftCenter.DragDelta -= ellipseLeftCenter_DragDelta;
                ellipseLeftCenter.DragCompleted -= TiltShiftUI_DragCompleted;
            }
            Thumb ellipseRightCenter = _view.FindName("EllipseRightCenter") as Thumb;
            if (ellipseRightCenter != null)
            {
                ellipseRightCenter.DragStarted -= TiltShiftUI_DragStarted;
                ellipseRightCenter.DragDelta -= ellipseRightCenter_DragDelta;
                ellipseRightCenter.DragCompleted -= TiltShiftUI_DragCompleted;
            }
            Thumb ellipseTopCenter = _view.FindName("EllipseTopCenter") as Thumb;
            if (ellipseTopCenter != null)
            {
                ellipseTopCenter.DragStarted -= TiltShiftUI_DragStarted;
                ellipseTopCenter.DragDelta -= ellipseTopCenter_DragDelta;
                ellipseTopCenter.DragCompleted -= TiltShiftUI_DragCompleted;
            }
            Thumb ellipseDownCenter = _view.FindName("EllipseDownCenter") as Thumb;
            if (ellipseDownCenter != null)
            {
                ellipseDownCenter.DragStarted -= TiltShiftUI_DragStarted;
                ellipseDownCenter.DragDelta -= ellipseDownCenter_DragDelta;
                ellipseDownCenter.DragCompleted -= TiltShiftUI_DragCompleted;
            }
            FrameworkElement ellipseXLine = _view.FindName("EllipseXLine") as FrameworkElement;
            if (ellipseXLine != null)
            {
                ellipseXLine.MouseLeftButtonDown -= tiltShiftLine_MouseLeftButtonDown;
                ellipseXLine.MouseMove -= tiltShiftLine_MouseMove;
                ellipseXLine.MouseLeftButtonUp -= TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement ellipseYLine = _view.FindName("EllipseYLine") as FrameworkElement;
            if (ellipseYLine != null)
            {
                ellipseYLine.MouseLeftButtonDown -= tiltShiftLine_MouseLeftButtonDown;
                ellipseYLine.MouseMove -= tiltShiftLine_MouseMove;
                ellipseYLine.MouseLeftButtonUp -= TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement ellipseInnerEllipse = _view.FindName("TiltShiftInnerEllipse") as FrameworkElement;
            if (ellipseInnerEllipse != null)
            {
                ellipseInnerEllipse.MouseLeftButtonDown -= TiltShift_CommonMouseLeftButtonDown;
                ellipseInnerEllipse.MouseMove -= innerEllipse_MouseMove;
                ellipseInnerEllipse.MouseLeftButtonUp -= TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement ellipseOutterEllipse = _view.FindName("TiltShiftOutterEllipse") as FrameworkElement;
            if (ellipseOutterEllipse != null)
            {
                ellipseOutterEllipse.MouseLeftButtonDown -= TiltShift_CommonMouseLeftButtonDown;
                ellipseOutterEllipse.MouseMove -= outterEllipse_MouseMove;
                ellipseOutterEllipse.MouseLeftButtonUp -= TiltShift_CommonMouseLeftButtonUp;
            }
            Thumb lineCenter = _view.FindName("LineCenter") as Thumb;
            if (lineCenter != null)
            {
                lineCenter.DragStarted -= TiltShiftUI_DragStarted;
                lineCenter.DragDelta -= tiltShiftCenter_DragDelta;
                lineCenter.DragCompleted -= TiltShiftUI_DragCompleted;
            }
            FrameworkElement lineXLine = _view.FindName("LineXLine") as FrameworkElement;
            if (lineXLine != null)
            {
                lineXLine.MouseLeftButtonDown -= tiltShiftLine_MouseLeftButtonDown;
                lineXLine.MouseMove -= tiltShiftLine_MouseMove;
                lineXLine.MouseLeftButtonUp -= TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement lineInsideUpLine = _view.FindName("LineInsideUpLine") as FrameworkElement;
            if (lineInsideUpLine != null)
            {
                lineInsideUpLine.MouseLeftButtonDown -= TiltShift_CommonMouseLeftButtonDown;
                lineInsideUpLine.MouseMove -= lineInsideLine_MouseMove;
                lineInsideUpLine.MouseLeftButtonUp -= TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement lineInsideDownLine = _view.FindName("LineInsideDownLine") as FrameworkElement;
            if (lineInsideDownLine != null)
            {
                lineInsideDownLine.MouseLeftButtonDown -= TiltShift_CommonMouseLeftButtonDown;
                lineInsideDownLine.MouseMove -= lineInsideLine_MouseMove;
                lineInsideDownLine.MouseLeftButtonUp -= TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement lineOutsideUpLine = _view.FindName("LineOutsideUpLine") as FrameworkElement;
            if (lineOutsideUpLine != null)
            {
                lineOutsideUpLine.MouseLeftButtonDown -= TiltShift_CommonMouseLeftButtonDown;
                lineOutsideUpLine.MouseMove -= lineOutsideLine_MouseMove;
                lineOutsideUpLine.MouseLeftButtonUp -= TiltShift_CommonMouseLeftButtonUp;
            }
            FrameworkElement lineOutsideDownLine = _view.FindName("LineOutsideDownLine") as FrameworkElement;
            if (lineOutsideDownLine != null)
            {
                lineOutsideDownLine.MouseLeftButtonDown -= TiltShift_CommonMouseLeftButtonDown;
                lineOutsideDownLine.MouseMove -= lineOutsideLine_MouseMove;
                lineOutsideDownLine.MouseLeftButtonUp -= TiltShift_CommonMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Removes the move handlers from the move and anchor point thumbs.
        /// </summary>
        private void FinalizeDragThumb()
        {
            Thumb thumb = _view.FindChildByName("MoveThumb") as Thumb;
            if (thumb != null)
            {
                thumb.DragStarted -= dragThumb_DragStarted;
                thumb.DragDelta -= dragThumb_DragDelta;
                thumb.DragCompleted -= dragThumb_DragCompleted;
            }

            thumb = _view.FindChildByName("AnchorPoint") as Thumb;
            if (thumb != null)
            {
                thumb.DragStarted -= dragThumb_DragStarted;
                thumb.DragDelta -= dragThumb_DragDelta;
                thumb.DragCompleted -= dragThumb_DragCompleted;
            }
        }
        /// <summary>
        /// Removes the four corner resize handlers and their shared completion handler.
        /// </summary>
        private void FinalizeResizeThumbs()
        {
            Thumb leftTopThumb = _view.FindChildByName("LeftTopThumb") as Thumb;
            if (leftTopThumb != null)
            {
                leftTopThumb.DragStarted -= leftTop_DragStarted;
                leftTopThumb.DragDelta -= leftTop_DragDelta;
                leftTopThumb.DragCompleted -= ResizeThumb_DragCompleted;
            }
            Thumb rightTopThumb = _view.FindChildByName("RightTopThumb") as Thumb;
            if (rightTopThumb != null)
            {
                rightTopThumb.DragStarted -= rightTop_DragStarted;
                rightTopThumb.DragDelta -= rightTop_DragDelta;
                rightTopThumb.DragCompleted -= ResizeThumb_DragCompleted;
            }
            Thumb leftBottomThumb = _view.FindChildByName("LeftBottomThumb") as Thumb;
            if (leftBottomThumb != null)
            {
                leftBottomThumb.DragStarted -= leftBottom_DragStarted;
                leftBottomThumb.DragDelta -= leftBottom_DragDelta;
                leftBottomThumb.DragCompleted -= ResizeThumb_DragCompleted;
            }
            Thumb rightBottomThumb = _view.FindChildByName("RightBottomThumb") as Thumb;
            if (rightBottomThumb != null)
            {
                rightBottomThumb.DragStarted -= rightBottom_DragStarted;
                rightBottomThumb.DragDelta -= rightBottom_DragDelta;
                rightBottomThumb.DragCompleted -= ResizeThumb_DragCompleted;
            }
        }
        /// <summary>
        /// Removes the rotation handlers from all four rotate thumbs.
        /// </summary>
        private void FinalizeRotateThumbs()
        {
            Thumb leftTopRotateThumb = _view.FindChildByName("LeftTopRotate") as Thumb;
            if (leftTopRotateThumb != null)
            {
                leftTopRotateThumb.DragStarted -= RotateThumb_DragStarted;
                leftTopRotateThumb.DragDelta -= RotateThumb_DragDelta;
                leftTopRotateThumb.DragCompleted -= RotateThumb_DragCompleted;
            }
            Thumb rightTopRotateThumb = _view.FindChildByName("RightTopRotate") as Thumb;
            if (rightTopRotateThumb != null)
            {
                rightTopRotateThumb.DragStarted -= RotateThumb_DragStarted;
                rightTopRotateThumb.DragDelta -= RotateThumb_DragDelta;
                rightTopRotateThumb.DragCompleted -= RotateThumb_DragCompleted;
            }
            Thumb leftBottomRotateThumb = _view.FindChildByName("LeftBottomRotate") as Thumb;
            if (leftBottomRotateThumb != null)
            {
                leftBottomRotateThumb.DragStarted -= RotateThumb_DragStarted;
                leftBottomRotateThumb.DragDelta -= RotateThumb_DragDelta;
                leftBottomRotateThumb.DragCompleted -= RotateThumb_DragCompleted;
            }
            Thumb rightBottomRotateThumb = _view.FindChildByName("RightBottomRotate") as Thumb;
            if (rightBottomRotateThumb != null)
            {
                rightBottomRotateThumb.DragStarted -= RotateThumb_DragStarted;
                rightBottomRotateThumb.DragDelta -= RotateThumb_DragDelta;
                rightBottomRotateThumb.DragCompleted -= RotateThumb_DragCompleted;
            }
        }
        #endregion
        #endregion
    }
}
