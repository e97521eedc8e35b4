/*
 * Turns mouse gestures on a timeline effect item into keyframe edits. It can create a keyframe at
 * the pointer's time, then drag the selected keyframes sideways in time and, in rubber-band views,
 * up and down in value. Callers use it in order: optionally CreateKeyFrame, then StartMove on
 * press, Moving on each mouse move, and EndMove on release. Between those calls it keeps the press
 * state, the dragged set and value extremes, and Clear resets them. Each gesture runs inside an
 * undo transaction on the item's History, which is opened on creation or drag start and committed
 * in EndMove. Dragged keyframes that reach either end of the set are exchanged into that end's
 * sticky keyframe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    public class KeyFrameDragHelper
    {
        /// <summary>
        /// The view model may be null; CreateKeyFrame and StartMove then return without doing
        /// anything.
        /// </summary>
        public KeyFrameDragHelper(EffectItemViewModel effectItemViewModel)
        {
            this._effectItemViewModel = effectItemViewModel;
        }

        public KeyFramePropertyViewModel CreateKeyFrame(FrameworkElement container, Point mousePoint, EffectItem effectItem)
        {
            if (this._effectItemViewModel == null || !this._effectItemViewModel.IsKeyFrameEnable)
            {
                return null;
            }

            // The pointer's X offset is converted to a timeline time at the enclosing timeline's
            // current zoom; the Y coordinate plays no part in creation.
            long time = TimeLineConstant.ConvertUIWidthToTime(this._effectItemViewModel.FindParent<TimelineViewModel>().Zoom, mousePoint.X);

            // Overlay items open the transaction with no undo action. Other item types attach an
            // ActionUndoUnit that pairs OnEffectPropertiesChanged with the item's current start
            // and duration range.
            if (this._effectItemViewModel.AssetType != AssetType.Overlay)
            {
                this._effectItemViewModel.History.Start("UndoUnit_CreateKeyFrame",
                   new ActionUndoUnit<TimelineRange>(EditingViewSolution.OnEffectPropertiesChanged,
                   new TimelineRange(this._effectItemViewModel.StartTime, this._effectItemViewModel.Duration)));
            }
            else
            {
                this._effectItemViewModel.History.Start("UndoUnit_CreateKeyFrame");
            }

            effectItem.CreateKeyFrame(time);

            // Lets EndMove commit this transaction when the press ends without a drag. Moving
            // clears the flag once a drag starts, and Clear leaves it alone.
            this._isCreated = true;

            // The new keyframe view model is found by exact position match with the converted
            // time. If none matches, null is returned and nothing is selected, but the transaction
            // stays open until EndMove.
            foreach (KeyFramePropertyViewModel keyframe in this._effectItemViewModel.KeyFrames)
            {
                if (keyframe.Position == time)
                {
                    // A plain click makes the new keyframe the only selection; holding Shift or
                    // Ctrl adds it to the existing selection.
                    if ((Keyboard.Modifiers & (ModifierKeys.Shift | ModifierKeys.Control)) == ModifierKeys.None)
                    {
                        this._effectItemViewModel.ResetKeyFrameSelected();
                    }
                    keyframe.IsSelected = true;
                    return keyframe;
                }
            }

            return null;
        }



        /// <summary>
        /// Arms a possible drag. It captures the mouse on the container so moves outside it still
        /// arrive, and it records the press point that Moving measures the drag threshold from.
        /// Nothing is armed when keyframes are disabled or either argument is null.
        /// </summary>
        public void StartMove(FrameworkElement container, Point mousePoint, KeyFramePropertyViewModel keyframe)
        {
            if (this._effectItemViewModel == null || !this._effectItemViewModel.IsKeyFrameEnable)
            {
                return;
            }

            if (container == null || keyframe == null)
            {
                return;
            }

            // Drops leftovers of any earlier gesture. _isCreated survives, so a keyframe just
            // created by CreateKeyFrame is still committed by EndMove.
            this.Clear();

            this._container = container;
            this._container.CaptureMouse();
            this._container.Cursor = CursorHelper.KeyFrameSelect;
            this._keyFrameViewModel = keyframe;
            this._prevMousePoint = mousePoint;

            this._isMouseDown = true;
        }

        /// <summary>
        /// True from the first move past the system drag distance until Clear.
        /// </summary>
        private bool _isInDragging = false;
        public bool IsInDragging
        {
            get
            {
                return this._isInDragging;
            }
        }
        private bool _isCreated = false;
        /// <summary>
        /// Set by StartMove and cleared when a drag starts, so EndMove can tell apart a press that
        /// never became a drag.
        /// </summary>
        private bool _isMouseDown = false;

        /// <summary>
        /// Selected, enabled keyframes captured on the first drag move and reused for the rest of
        /// the gesture.
        /// </summary>
        private List<KeyFramePropertyViewModel> _draggingKeyFrames = new List<KeyFramePropertyViewModel>();

        /// <summary>
        /// Deferred LINQ orderings over the dragged list, so each enumeration re-sorts by the
        /// current Position. This one is descending and is used for moves to the right; the next is
        /// ascending and is used for moves to the left.
        /// </summary>
        private IEnumerable<KeyFramePropertyViewModel> _lessDraggingKeyFrames;

        private IEnumerable<KeyFramePropertyViewModel> _moreDraggingKeyFrames;

        /// <summary>
        /// Highest and lowest values among the dragged rubber-band keyframes; they bound the
        /// vertical step so none leaves the 0 to 2 range.
        /// </summary>
        private RubberBandingPropertyViewModel _maxValueKeyFrame;

        private RubberBandingPropertyViewModel _minValueKeyFrame;

        private KeyFramePropertyViewModel _maxPositionKeyFrame;

        private KeyFramePropertyViewModel _minPositionKeyFrame;

        /// <summary>
        /// True when any dragged keyframe is itself sticky. Such a drag never changes time, and
        /// separately selected sticky keyframes are not shifted in value.
        /// </summary>
        private bool _isStickyInSelected = false;

        /// <summary>
        /// Dragged keyframe whose data was last exchanged into a sticky keyframe after being
        /// clamped to an end of the set. Value moves skip it, and it is swapped back when the drag
        /// leaves that end.
        /// </summary>
        private KeyFramePropertyViewModel _exchangedKeyFrame;


        public KeyFramePropertyViewModel DraggingKeyFrame
        {
            get
            {
                return this._keyFrameViewModel;
            }
        }

        /// <summary>
        /// Called for each mouse move while the button is held. A drag starts only after the
        /// pointer moves more than the system minimum drag distance from the press point on either
        /// axis. Until then _prevMousePoint stays at the press point, because the method returns
        /// before updating it.
        /// </summary>
        public void Moving(Point mousePoint)
        {
            if (this._keyFrameViewModel == null || this._container == null || !this._keyFrameViewModel.IsSelected)
            {
                return;
            }

            // A release the caller missed ends the gesture here. EndMove clears the state, so the
            // checks below return without moving anything.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                this.EndMove();
            }

            if (!this._isInDragging && this._isMouseDown && (
                Math.Abs(this._prevMousePoint.X - mousePoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(this._prevMousePoint.Y - mousePoint.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                this._isInDragging = true;
                this._isMouseDown = false;
                this._isCreated = false;

                // Same undo setup as in CreateKeyFrame, under the move name.
                if (this._effectItemViewModel.AssetType != AssetType.Overlay)
                {
                    this._effectItemViewModel.History.Start("UndoUnit_MoveKeyFrame",
                       new ActionUndoUnit<TimelineRange>(EditingViewSolution.OnEffectPropertiesChanged, 
                       new TimelineRange(this._effectItemViewModel.StartTime, this._effectItemViewModel.Duration)));
                }
                else
                {
                    this._effectItemViewModel.History.Start("UndoUnit_MoveKeyFrame");
                }
            }

            if (!this._isInDragging)
            {
                return;
            }

            // The dragged set is built once per gesture; keyframes that are unselected or disabled
            // at this moment are never moved.
            if (this._draggingKeyFrames.Count <= 0)
            {
                foreach (KeyFramePropertyViewModel keyframe in this._effectItemViewModel.KeyFrames)
                {
                    if (keyframe.IsSelected && keyframe.IsEnable)
                    {
                        this._draggingKeyFrames.Add(keyframe);
                        if (keyframe.IsSticky)
                        {
                            this._isStickyInSelected = true;
                        }

                        RubberBandingPropertyViewModel value = keyframe as RubberBandingPropertyViewModel;
                        if (value != null)
                        {
                            if (this._maxValueKeyFrame == null || this._maxValueKeyFrame.Value < value.Value)
                            {
                                this._maxValueKeyFrame = value;
                            }

                            if (this._minValueKeyFrame == null || this._minValueKeyFrame.Value > value.Value)
                            {
                                this._minValueKeyFrame = value;
                            }
                        }

                        if (this._maxPositionKeyFrame == null || this._maxPositionKeyFrame.Position < keyframe.Position)
                        {
                            this._maxPositionKeyFrame = keyframe;
                        }

                        if (this._minPositionKeyFrame == null || this._minPositionKeyFrame.Position > keyframe.Position)
                        {
                            this._minPositionKeyFrame = keyframe;
                        }
                    }
                }

                this._moreDraggingKeyFrames = this._draggingKeyFrames.OrderBy(k => k.Position);
                this._lessDraggingKeyFrames = this._draggingKeyFrames.OrderByDescending(k => k.Position);
            }


            // Shift locks the drag to one axis. _draggingDirection stays 0 until the total
            // movement on one axis exceeds 5 pixels, and while it is 0 with Shift held nothing
            // moves. Horizontal is checked first, so 6 pixels on each axis gives 1. Releasing
            // Shift resets the lock.
            bool isHorizontal = false;

            if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.None)
            {
                isHorizontal = true;
                if (this._draggingDirection == 0)
                {
                    this._draggingHorizontal += Math.Abs(mousePoint.X - this._prevMousePoint.X);
                    this._draggingVertical += Math.Abs(mousePoint.Y - this._prevMousePoint.Y);
                    if (this._draggingHorizontal > 5)
                    {
                        this._draggingDirection = 1;
                    }
                    else if (this._draggingVertical > 5)
                    {
                        this._draggingDirection = -1;
                    }
                }
            }
            else
            {
                this._draggingDirection = 0;
                this._draggingVertical = 0;
                this._draggingHorizontal = 0;
            }

            // MoveKeyFrame takes the time-move flag second and the value-move flag third. Without
            // Shift both apply, the value move only in a rubber-band view. With Shift, direction 1
            // allows time only and -1 allows value only.
            bool isVertical = !isHorizontal || isHorizontal && this._draggingDirection > 0;
            bool isAvailable = (!isHorizontal || isHorizontal && this._draggingDirection < 0) && this._effectItemViewModel is RubberBandingViewModel && (this._effectItemViewModel as RubberBandingViewModel).IsRubberBandingView;
            this.MoveKeyFrame(mousePoint, isVertical, isAvailable);

            // Becomes the reference for the next call's Shift distance accumulation.
            this._prevMousePoint = mousePoint;

        }

        /// <summary>
        /// A created keyframe that was never dragged commits the creation transaction. A drag
        /// instead restores the arrow cursor, releases capture, calls RemoveDisableInsideRange on
        /// the set, hides the magnet and commits the move transaction.
        /// </summary>
        public void EndMove()
        {

            if (this._isCreated && !this._isInDragging)
            {
                if (this._effectItemViewModel != null)
                {
                    this._effectItemViewModel.History.Commit();
                }
                this._isCreated = false;
            }

            // A press without a drag still holds the capture taken in StartMove, so it is released
            // here.
            if (this._isMouseDown && !this._isInDragging)
            {
                Mouse.Capture(null);
            }

            if (this._isInDragging)
            {
                if (this._container != null)
                {
                    this._container.Cursor = Cursors.Arrow;
                }

                Mouse.Capture(null);

                var editItem = ((this._effectItemViewModel.DataModel) as EffectItem);
                KeyFrameSet cur = editItem.KeyFrameSet;
                if (cur != null)
                {
                    cur.RemoveDisableInsideRange();
                }

                if (this._effectItemViewModel != null)
                {
                    this._effectItemViewModel.DoHideKeyFrameMagnet();
                    this._effectItemViewModel.History.Commit();
                }
            }


            this.Clear();


        }

        #region Move KeyFrame

        /// <summary>
        /// The branch guarded by isVertical changes values along Y, and the branch guarded by
        /// isHorizontal changes positions in time.
        /// </summary>
        private void MoveKeyFrame(Point mousePoint, bool isHorizontal, bool isVertical)
        {

            // The magnet indicator is hidden on every step and shown again below only when the
            // pointer snaps to it.
            this._effectItemViewModel.DoHideKeyFrameMagnet();
            KeyFrameSet keyFrameSet = ((this._effectItemViewModel.DataModel) as EffectItem).KeyFrameSet;


            if (keyFrameSet == null)
            {
                return;
            }

            //调整选中keyframe数量判断
            if (this._draggingKeyFrames.Count <= 0)
            {
                return;
            }

            // Values run from 0 to 2, with 2 at the top of the container. valueToMouseY(2 - v)
            // gives the Y of value v; for example, height 100 and value 1.5 give Y 25.
            if (isVertical)
            {
                double mouseY = mousePoint.Y;
                if (mouseY < 0)
                {
                    mouseY = 0;

                }
                if (mouseY > this._container.ActualHeight)
                {
                    mouseY = this._container.ActualHeight;
                }

                double max = this._maxValueKeyFrame.Value;
                double min = this._minValueKeyFrame.Value;
                double prev = 0;

                RubberBandingPropertyViewModel viewModel = this._keyFrameViewModel as RubberBandingPropertyViewModel;

                // When the grabbed keyframe is disabled and is the exchanged one, the selected
                // sticky keyframe's value is the reference instead; the end one wins if both are
                // selected.
                if (!viewModel.IsEnable && viewModel == this._exchangedKeyFrame)
                {
                    if (keyFrameSet.BeginStickyKeyFrame.IsSelected)
                    {
                        prev = keyFrameSet.BeginStickyKeyFrame.Value;
                    }
                    if (keyFrameSet.EndStickyKeyFrame.IsSelected)
                    {
                        prev = keyFrameSet.EndStickyKeyFrame.Value;
                    }
                }
                else
                {
                    prev = viewModel.Value;
                }
                // Pixel distance from the reference keyframe's Y to the pointer; a positive
                // distance means downward, which lowers the values.
                double offset = mousePoint.Y - this.valueToMouseY(2 - prev);


                if (offset > 0 || offset < 0)
                {

                    // Limits the step so the lowest value stays at or above 0 going down and the
                    // highest at or below 2 going up. Example: height 100 and lowest value 0.4 at
                    // Y 80 cut a downward offset of 30 to 20. That is 0.4 in value, which brings
                    // that keyframe to exactly 0.
                    double compareMinOffset = offset > 0 ? this._container.ActualHeight - this.valueToMouseY(2 - min) : -this.valueToMouseY(2 - max);
                    double availableOffset = offset > 0 ? offset > compareMinOffset ? compareMinOffset : offset : offset > compareMinOffset ? offset : compareMinOffset;

                    if (availableOffset > 0 || availableOffset < 0)
                    {
                        // The foreach casts each dragged keyframe to
                        // RubberBandingPropertyViewModel. The exchanged keyframe is skipped
                        // because the sticky keyframe adjusted below carries its value. Each
                        // result is still clamped to 0..2.
                        foreach (RubberBandingPropertyViewModel rubberBand in this._draggingKeyFrames)
                        {
                            if (rubberBand != this._exchangedKeyFrame)
                            {
                                double value = rubberBand.Value - this.mouseYToValue(availableOffset);
                                if (value < 0)
                                {
                                    value = 0;
                                }
                                if (value > 2)
                                {
                                    value = 2;
                                }

                                rubberBand.Value = value;
                            }
                        }

                        // Selected sticky keyframes outside the dragged set follow the same value
                        // shift.
                        if (!this._isStickyInSelected && keyFrameSet.BeginStickyKeyFrame.IsSelected)
                        {
                            double value = keyFrameSet.BeginStickyKeyFrame.Value - this.mouseYToValue(availableOffset);
                            if (value < 0)
                            {
                                value = 0;
                            }
                            if (value > 2)
                            {
                                value = 2;
                            }
                            keyFrameSet.BeginStickyKeyFrame.Value = value;
                        }

                        if (!this._isStickyInSelected && keyFrameSet.EndStickyKeyFrame.IsSelected)
                        {
                            double value = keyFrameSet.EndStickyKeyFrame.Value - this.mouseYToValue(availableOffset);
                            if (value < 0)
                            {
                                value = 0;
                            }
                            if (value > 2)
                            {
                                value = 2;
                            }
                            keyFrameSet.EndStickyKeyFrame.Value = value;
                        }
                    }
                }
            }

            // Positions are confined to the set's start and end; no time move happens when a
            // sticky keyframe is among the dragged ones.
            if (isHorizontal && !this._isStickyInSelected)
            {
                long min = keyFrameSet.StartPosition;
                long max = keyFrameSet.EndPosition;
                long mouseTime = TimeLineConstant.ConvertUIWidthToTime(this._effectItemViewModel.FindParent<TimelineViewModel>().Zoom, mousePoint.X);

                // A magnet position inside the set replaces the raw pointer time, and the magnet
                // is shown.
                long magnetTime = this._effectItemViewModel.DoGetKeyFrameMagnetPosition(mousePoint.X);
                if (magnetTime >= min && magnetTime <= max)
                {
                    mouseTime = magnetTime;
                    this._effectItemViewModel.DoShowKeyFrameMagnet();
                }



                // The step is measured from the grabbed keyframe's position, so all dragged
                // keyframes move by the same amount and keep their spacing until clamped.
                long offset = mouseTime - this._keyFrameViewModel.Position;
                if (offset > 0 || offset < 0)
                {
                    // While a sticky end keyframe is selected, a step further past that end is
                    // ignored.
                    if (keyFrameSet.BeginStickyKeyFrame.IsSelected && offset < 0)
                    {
                        return;
                    }
                    if (keyFrameSet.EndStickyKeyFrame.IsSelected && offset > 0)
                    {
                        return;
                    }

                    // A step away from the start gives the exchanged keyframe's data back to the
                    // begin sticky keyframe and deselects it; the end side mirrors this.
                    if (keyFrameSet.BeginStickyKeyFrame.IsSelected && offset > 0)
                    {
                        if (this._exchangedKeyFrame != null)
                        {
                            keyFrameSet.BeginStickyKeyFrame.Exchange(this._exchangedKeyFrame.DataModel);
                            this._exchangedKeyFrame = null;
                        }

                        keyFrameSet.BeginStickyKeyFrame.IsSelected = false;
                    }
                    if (keyFrameSet.EndStickyKeyFrame.IsSelected && offset < 0)
                    {
                        if (this._exchangedKeyFrame != null)
                        {
                            keyFrameSet.EndStickyKeyFrame.Exchange(this._exchangedKeyFrame.DataModel);
                            this._exchangedKeyFrame = null;
                        }

                        keyFrameSet.EndStickyKeyFrame.IsSelected = false;
                    }

                    // Moving left handles keyframes in ascending position and moving right in
                    // descending, so those nearest the edge being approached go first.
                    IEnumerable<KeyFramePropertyViewModel> keyframes;
                    if (offset < 0)
                    {
                        keyframes = this._moreDraggingKeyFrames;
                    }
                    else
                    {
                        keyframes = this._lessDraggingKeyFrames;
                    }

                    if (keyframes == null)
                    {
                        return;
                    }

                    foreach (KeyFramePropertyViewModel item in keyframes)
                    {
                        long newPosition = item.Position + offset;

                        // A keyframe reaching an end is clamped there and exchanged into that
                        // end's sticky keyframe, which is then selected. If several clamp in one
                        // step, the last processed stays in _exchangedKeyFrame. With min 0 and
                        // offset -30, keyframes at 10 and 25 both clamp to 0, and the one from 25
                        // is kept.
                        if (newPosition <= min)
                        {
                            newPosition = min;

                            this._exchangedKeyFrame = item;
                            keyFrameSet.BeginStickyKeyFrame.Exchange(this._exchangedKeyFrame.DataModel);
                            keyFrameSet.BeginStickyKeyFrame.IsSelected = true;
                        }

                        if (newPosition >= max)
                        {
                            newPosition = max;

                            this._exchangedKeyFrame = item;
                            keyFrameSet.EndStickyKeyFrame.Exchange(this._exchangedKeyFrame.DataModel);
                            keyFrameSet.EndStickyKeyFrame.IsSelected = true;
                        }

                        if (newPosition != item.Position)
                        {
                            item.Position = newPosition;
                        }
                    }

                    // Runs once after every position in the step has been updated.
                    keyFrameSet.MakePossibleKeyFrameEnable();
                }

            }
        }
        #endregion

        /// <summary>
        /// Orders by position descending: a keyframe at 9 sorts before one at 5. The next method is
        /// the ascending counterpart.
        /// </summary>
        private static int morePositionComparision(KeyFramePropertyViewModel a, KeyFramePropertyViewModel b)
        {
            if (a.Position > b.Position)
            {
                return -1;
            }
            else if (a.Position < b.Position)
            {
                return 1;
            }

            return 0;
        }

        private static int lessPositionComparision(KeyFramePropertyViewModel a, KeyFramePropertyViewModel b)
        {
            if (a.Position < b.Position)
            {
                return -1;
            }
            else if (a.Position > b.Position)
            {
                return 1;
            }

            return 0;
        }


        #region Y Axis Dragging

        /// <summary>
        /// Converts a pixel distance to a value difference over the 0..2 range; for example, height
        /// 200 and 50 pixels give 0.5. A container with no height yields 0, so values stay put.
        /// </summary>
        private double mouseYToValue(double mouseY)
        {
            if (this._container.ActualHeight > 0)
            {
                return 2 * mouseY / this._container.ActualHeight;
            }

            return 0;
        }

        /// <summary>
        /// Inverse of mouseYToValue; callers pass 2 - value to get the Y of that value.
        /// </summary>
        private double valueToMouseY(double value)
        {
            return value * this._container.ActualHeight / 2;
        }

        #endregion

        /// <summary>
        /// Resets all per-gesture state except _isCreated, the view model and _prevMousePoint; the
        /// next StartMove sets the point again.
        /// </summary>
        private void Clear()
        {
            this._isInDragging = false;
            this._isMouseDown = false;
            this._keyFrameViewModel = null;

            this._draggingDirection = 0;
            this._draggingVertical = 0;
            this._draggingHorizontal = 0;


            this._draggingKeyFrames.Clear();
            this._lessDraggingKeyFrames = null;
            this._moreDraggingKeyFrames = null;

            this._maxValueKeyFrame = null;
            this._minValueKeyFrame = null;
            this._maxPositionKeyFrame = null;
            this._minPositionKeyFrame = null;

            this._isStickyInSelected = false;

            this._exchangedKeyFrame = null;

            this._container = null;
        }

        /// <summary>
        /// Axis lock under Shift: 0 means undecided, 1 horizontal (time) and -1 vertical (value).
        /// The two doubles accumulate absolute pixel movement per axis until one exceeds 5.
        /// </summary>
        protected int _draggingDirection;
        protected double _draggingVertical;
        protected double _draggingHorizontal;


        /// <summary>
        /// Holds the press point until the drag starts, and afterwards the point of the last
        /// processed move.
        /// </summary>
        protected Point _prevMousePoint;

        private EffectItemViewModel _effectItemViewModel;
        private KeyFramePropertyViewModel _keyFrameViewModel;
        private FrameworkElement _container;
    }
}
