/*
 * Turns mouse input on a timeline's time bar into changes on the timeline view model. Clicking and
 * dragging the tick area moves the time cursor, and dragging the mark-in and mark-out handles
 * moves the work-space bounds. Each drag runs the same cycle: button-down captures the mouse and
 * starts a 15 ms DispatcherTimer, and each tick reads the pointer, may snap it to a nearby
 * magnetic target, and applies it. The drag ends on button-up, or when a tick sees the button
 * released or capture lost. Mark drags open an undo step on button-down that one of those exits
 * commits, and pixels and frames are converted through TimeLineConstant, which also holds layout
 * constants and audio-level conversions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI.Properties;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Handles input for one time bar element on behalf of one timeline view model. The handlers
    /// find their parts by name on the element given to the constructor, so the element passed to
    /// AttachUIEvent is expected to contain the same named parts.
    /// </summary>
    class TimeBarEventHelper : IEventHelper
    {
        #region Member Variables

        /// <summary>
        /// Smallest gap, in frames, kept between MarkIn and MarkOut. At zoom 1 this is 22 pixels,
        /// so neither handle can be dragged closer to the other than that.
        /// </summary>
        private const long MIN_MARKIN_MARKOUT_INTERVAL = 1;

        /// <summary>
        /// Every handler reads and writes the timeline through this reference, so it must be set
        /// for any event to be handled.
        /// </summary>
        private TimelineViewModel timelineVM = null;

        /// <summary>
        /// Element given to the constructor. Ticks and helpers look up "TimeTickGrid", "MarkIn",
        /// "MarkOut" and "TimeBarContentContainer" through it on every call.
        /// </summary>
        private FrameworkElement timeBar;
        /// <summary>
        /// Each of the three timers is created on the first button-down of its own drag and then
        /// reused, so its Tick handler is attached only once.
        /// </summary>
        private DispatcherTimer timeCursorMoveTimer;
        private DispatcherTimer markInMoveTimer;
        private DispatcherTimer markOutMoveTimer;

        /// <summary>
        /// Pixel offset between the point where the pointer grabbed a mark handle and the handle's
        /// own position. Mark-in and mark-out drags share it, and subtracting it on every tick
        /// keeps the handle from jumping under the pointer.
        /// </summary>
        private double mouseDownDelta;
        /// <summary>
        /// Pointer x recorded on button-down of a mark drag, shared by both marks. A tick does
        /// nothing while the pointer x still equals this value.
        /// </summary>
        private double dragStartX;

        /// <summary>
        /// Track the mouse clicked chapter marker
        /// </summary>
        private ChapterMarkerViewModel _clickedChapterMarker;

        /// <summary>
        /// Get Property for _clickedChapterMarker
        /// </summary>
        internal ChapterMarkerViewModel ClickedChapterMarker
        {
            // Holds the result of the last right-button press on the time bar: the clicked chapter
            // marker, or null when the press did not land on one.
            get { return _clickedChapterMarker; }
        }

        /// <summary>
        /// Highlight these indicator when the time cursor detects magenet objects
        /// </summary>
        private List<IMagneticObject<long>> magneticObjList = new List<IMagneticObject<long>>();

        #endregion

        #region Constructor

        public TimeBarEventHelper(FrameworkElement element, TimelineViewModel timeline)
        {
            // Nothing is wired here; input has no effect until AttachUIEvent is called.
            timeBar = element;
            timelineVM = timeline;
        }

        #endregion

        #region IEventHelper implementation

        public void AttachUIEvent(FrameworkElement element)
        {
            // A null element attaches nothing. Any named part that is not found simply gets no
            // handlers.
            if (element == null)
                return;

            UIElement timeTickGrid = element.FindName("TimeTickGrid") as UIElement;
            UIElement markIn = element.FindName("MarkIn") as UIElement;
            UIElement markOut = element.FindName("MarkOut") as UIElement;
            UIElement markMiddle = element.FindName("MarkMiddle") as UIElement;
            FrameworkElement timeBarContentContainer = element.FindName("TimeBarContentContainer") as FrameworkElement;

            // The right-button handler is wired only if a context menu is set at this moment.
            // DetachUIEvent applies the same test, so it removes the handler only if the menu is
            // still set then.
            if (element.ContextMenu != null)
            {
                element.MouseRightButtonDown += new MouseButtonEventHandler(timeBar_MouseRightButtonDown);
            }

            if (timeTickGrid != null)
            {
                timeTickGrid.MouseLeftButtonDown += new MouseButtonEventHandler(timeTickGrid_MouseLeftButtonDown);
                timeTickGrid.MouseLeftButtonUp += new MouseButtonEventHandler(timeTickGrid_MouseLeftButtonUp);
            }
            if (markIn != null)
            {
                markIn.MouseLeftButtonDown += new MouseButtonEventHandler(markIn_MouseLeftButtonDown);
                markIn.MouseLeftButtonUp += new MouseButtonEventHandler(markIn_MouseLeftButtonUp);
            }
            if (markOut != null)
            {
                markOut.MouseLeftButtonDown += new MouseButtonEventHandler(markOut_MouseLeftButtonDown);
                markOut.MouseLeftButtonUp += new MouseButtonEventHandler(markOut_MouseLeftButtonUp);
            }
            if (timeBarContentContainer != null)
            {
                // Registers OnTimeBarContentActualWidthChanged for every ActualWidth change of the
                // container, so the marks are re-clamped whenever the content resizes. The
                // registration stays until RemoveValueChanged is called with the same handler.
                DependencyPropertyDescriptor contentWidthPD = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, timeBarContentContainer.GetType());
                contentWidthPD.AddValueChanged(timeBarContentContainer, OnTimeBarContentActualWidthChanged);
            }
        }

        public void DetachUIEvent(FrameworkElement element)
        {
            // Mirrors AttachUIEvent: the same name lookups and context-menu test decide which
            // handlers are removed. Removing a new delegate instance works because delegates to
            // the same method on the same instance compare equal.
            if (element == null)
                return;

            UIElement timeTickGrid = element.FindName("TimeTickGrid") as UIElement;
            UIElement markIn = element.FindName("MarkIn") as UIElement;
            UIElement markOut = element.FindName("MarkOut") as UIElement;
            UIElement markMiddle = element.FindName("MarkMiddle") as UIElement;
            FrameworkElement timeBarContentContainer = element.FindName("TimeBarContentContainer") as FrameworkElement;

            if (element.ContextMenu != null)
            {
                element.MouseRightButtonDown -= new MouseButtonEventHandler(timeBar_MouseRightButtonDown);
            }

            if (timeTickGrid != null)
            {
                timeTickGrid.MouseLeftButtonDown -= new MouseButtonEventHandler(timeTickGrid_MouseLeftButtonDown);
                timeTickGrid.MouseLeftButtonUp -= new MouseButtonEventHandler(timeTickGrid_MouseLeftButtonUp);
            }
            if (markIn != null)
            {
                markIn.MouseLeftButtonDown -= new MouseButtonEventHandler(markIn_MouseLeftButtonDown);
                markIn.MouseLeftButtonUp -= new MouseButtonEventHandler(markIn_MouseLeftButtonUp);
            }
            if (markOut != null)
            {
                markOut.MouseLeftButtonDown -= new MouseButtonEventHandler(markOut_MouseLeftButtonDown);
                markOut.MouseLeftButtonUp -= new MouseButtonEventHandler(markOut_MouseLeftButtonUp);
            }
            if (timeBarContentContainer != null)
            {
                DependencyPropertyDescriptor contentWidthPD = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, timeBarContentContainer.GetType());
                contentWidthPD.RemoveValueChanged(timeBarContentContainer, OnTimeBarContentActualWidthChanged);
            }
        }

        #endregion

        #region Time Cursor Dragging

        /// <summary>
        /// "TimeTickGrid" left button down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timeTickGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IInputElement element = (IInputElement)sender;
            // The cursor moves to the clicked time before any drag starts, so a plain click also
            // moves it. At zoom 2, a click at x = 88 gives 88 ÷ 22 ÷ 2 = frame 2.
            var xPos = e.GetPosition(element).X;
            timelineVM.SetCurrentTime(TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, xPos));
            // The timer starts only if capture succeeds. Without capture, the first tick would
            // stop it again because IsMouseCaptured is false.
            if (Mouse.Capture(element))
            {
                if (timeCursorMoveTimer == null)
                {
                    timeCursorMoveTimer = new DispatcherTimer();
                    timeCursorMoveTimer.Interval = TimeSpan.FromMilliseconds(15);
                    timeCursorMoveTimer.Tick += new EventHandler(timeCursorMoveTimer_Tick);
                }
                timeCursorMoveTimer.Start();
            }
        }

        /// <summary>
        /// "TimeTickGrid" left button up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timeTickGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing capture and stopping the timer end the drag. The indicators that earlier
            // ticks showed are hidden afterward.
            Mouse.Capture(null);
            if (timeCursorMoveTimer != null)
            {
                timeCursorMoveTimer.Stop();
            }

            //Hide all magnetic indicator
            if (magneticObjList != null)
            {
                foreach(IMagneticObject<long> targetObj in magneticObjList)
                {
                    targetObj.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }

            // Marks the routed button-up as handled, so it does not travel on to parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// "TimeTickGrid" left button down and mouse moving
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timeCursorMoveTimer_Tick(object sender, EventArgs e)
        {
            //Hide all magnetic indicator
            if (magneticObjList != null)
            {
                // Every tick first hides all indicators shown so far, so only the targets found in
                // this tick end up visible.
                foreach (IMagneticObject<long> targetObj in magneticObjList)
                {
                    targetObj.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }

            // Ends the drag from the timer side when the button is no longer down, covering a
            // release whose button-up did not reach the grid.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.Capture(null);
                if (timeCursorMoveTimer != null)
                {
                    timeCursorMoveTimer.Stop();
                }
                return;
            }

            UIElement timeTickGrid = this.timeBar.FindName("TimeTickGrid") as UIElement;
            // Capture can be lost to another element without a button-up; the drag then stops
            // without moving the cursor.
            if (!timeTickGrid.IsMouseCaptured)
            {
                if (timeCursorMoveTimer != null)
                {
                    timeCursorMoveTimer.Stop();
                }
                return;
            }

            double xPos = Mouse.GetPosition(timeTickGrid).X;

            // Snapping applies only while the magnet option is on. GetTimeCursorMagnetPos returns
            // -1 when nothing lies within SNAP_DISTANCE, and the raw pointer x is used then.
            if(timelineVM.IsMagnetSelected)
            {
                List<IMagneticObject<long>> magnetTargets;
                long magnetPos = GetTimeCursorMagnetPos(xPos, out magnetTargets);

                if (magnetPos != -1)
                {
                    // The snapped frame is converted back to pixels, so the cursor lands exactly
                    // on the target. For example, frame 5 at zoom 1 gives x = 110.
                    xPos = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, magnetPos);

                    if (magnetTargets != null)
                    {
                        foreach (IMagneticObject<long> targetObj in magnetTargets)
                        {
                            targetObj.ShowMagnetIndicator(magnetPos, TimelineMagnetAction.Normal);
                            // Shown targets are remembered, so the next tick or the button-up can
                            // hide them again.
                            magneticObjList.Add(targetObj);
                        }
                    }
                }
            }


            // The timeline's own event helper moves the cursor. It also receives the timer after
            // each move through SelectTimerInterval.
            timelineVM.TimelineEventHelper.MoveTimeCursor(xPos);
            timelineVM.TimelineEventHelper.SelectTimerInterval(timeCursorMoveTimer);
        }

        #endregion

        #region MarkIn Dragging

        /// <summary>
        /// "MarkIn" left button down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void markIn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag needs the content container and a successful capture on the handle. Otherwise
            // the press is left unhandled, and no timer or undo step starts.
            IInputElement timeBarContentContainer = timeBar.FindName("TimeBarContentContainer") as IInputElement;
            if (timeBarContentContainer == null)
                return;

            if (!Mouse.Capture(sender as UIElement))
                return;

            dragStartX = Mouse.GetPosition(timeBarContentContainer).X;
            // Worked example at zoom 1: MarkIn = 10 sits at 220 px. Pressing at 225 gives a delta
            // of 5, so moving the pointer to 265 later yields a handle position of 260 px, which
            // rounds to frame 12.
            mouseDownDelta = (Mouse.GetPosition(timeBarContentContainer).X - TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.MarkIn));

            if (markInMoveTimer == null)
            {
                markInMoveTimer = new DispatcherTimer();
                markInMoveTimer.Interval = TimeSpan.FromMilliseconds(15);
                markInMoveTimer.Tick += new EventHandler(markInMoveTimer_Tick);
            }
            markInMoveTimer.Start();
            // The undo step spans the whole drag, so all MarkIn changes made by the ticks undo as
            // one. Button-up or the tick's exits commit it, and each checks IsStarted so the step
            // is committed only once.
            timelineVM.UndoHistory.Start("MarkIn");

            e.Handled = true;
        }

        /// <summary>
        /// "MarkIn" left button up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void markIn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag like the time cursor drag: capture release, timer stop, and hiding the
            // indicators.
            Mouse.Capture(null);
            if (markInMoveTimer != null)
            {
                markInMoveTimer.Stop();
            }

            //Hide all magnetic indicator
            if (magneticObjList != null)
            {
                foreach (IMagneticObject<long> targetObj in magneticObjList)
                {
                    targetObj.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }

            // Closes the undo step opened on button-down, unless the tick closed it when capture was lost.
            if (timelineVM.UndoHistory.IsStarted)
            {
                timelineVM.UndoHistory.Commit();
            }

            e.Handled = true;
        }

        /// <summary>
        /// "MarkIn" left button down and mouse moving
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void markInMoveTimer_Tick(object sender, EventArgs e)
        {
            //Hide all magnetic indicator
            if (magneticObjList != null)
            {
                foreach (IMagneticObject<long> targetObj in magneticObjList)
                {
                    targetObj.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }

            // Same early exit as the time cursor tick, plus committing the undo step still open
            // from button-down.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.Capture(null);
                if (markInMoveTimer != null)
                {
                    markInMoveTimer.Stop();
                }
                // Closes the undo step opened on button-down, unless button-up closed it.
                if (timelineVM.UndoHistory.IsStarted)
                {
                    timelineVM.UndoHistory.Commit();
                }
                return;
            }

            IInputElement timeTickGrid = this.timeBar.FindName("TimeTickGrid") as IInputElement;
            UIElement markIn = this.timeBar.FindName("MarkIn") as UIElement;

            // If the parts cannot be found, the tick does nothing. The timer keeps running until
            // the button is released.
            if (timeTickGrid == null || markIn == null)
            {
                return;
            }

            if (!markIn.IsMouseCaptured)
            {
                if (markInMoveTimer != null)
                {
                    markInMoveTimer.Stop();
                }
                // Closes the undo step opened on button-down, since button-up may not arrive.
                if (timelineVM.UndoHistory.IsStarted)
                {
                    timelineVM.UndoHistory.Commit();
                }
                return;
            }

            double xPos = Mouse.GetPosition(timeTickGrid).X;
            // No change while the pointer x matches the press position, so a click on the handle
            // without movement leaves MarkIn untouched.
            if (DoubleUtilities.AreClose(dragStartX, xPos))
            {
                return;
            }
            double contentWidth = GetTimeBarContentWidth();
            double newMarkInPos = 0;

            List<IMagneticObject<long>> magnetTargets;
            // Snapping is computed on the handle position (pointer minus grab offset), not on the
            // pointer itself. The result is used only when the magnet option is on.
            long magnetPos = GetMarkInOutMagnetPos(xPos - mouseDownDelta, out magnetTargets);
            if (timelineVM.IsMagnetSelected && magnetPos != -1)
            {
                newMarkInPos = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, magnetPos);
            }
            else
            {
                newMarkInPos = xPos - mouseDownDelta;
            }
            // The upper bound keeps one interval before MarkOut. With MarkOut = 10 at zoom 1 it is
            // 9 × 22 = 198 px, so a handle dragged to 250 stops at 198, and one dragged left of 0
            // stops at 0.
            double maxMarkInPos = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.MarkOut - MIN_MARKIN_MARKOUT_INTERVAL);

            if (newMarkInPos < 0)
            {
                newMarkInPos = 0;
            }
            else if (newMarkInPos > maxMarkInPos)
            {
                newMarkInPos = maxMarkInPos;
            }

            if (timelineVM.IsMagnetSelected && magnetPos != -1)
            {
                // Indicators are shown only if clamping left the snapped position unchanged. A
                // target beyond the allowed range can still pull the handle to the bound, but it
                // is not highlighted.
                if ((DoubleUtilities.AreClose(newMarkInPos, TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, magnetPos))) && magnetTargets != null)
                {
                    foreach (IMagneticObject<long> targetObj in magnetTargets)
                    {
                        targetObj.ShowMagnetIndicator(magnetPos, TimelineMagnetAction.Normal);
                        magneticObjList.Add(targetObj);
                    }
                }
            }

            double barscrollXPos = 0;
            // Pointer distance in pixels from the current MarkIn, measured before this tick
            // applies the new position.
            double relativeMarkInUIPos = xPos - TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.MarkIn);

            // Only while the marks sit at the minimum gap does the timeline also scroll, to the
            // new handle position plus that distance, rounded to a whole frame.
            if ((timelineVM.MarkOut - timelineVM.MarkIn) == MIN_MARKIN_MARKOUT_INTERVAL)
            {
                barscrollXPos = TimeLineConstant.GetRoundUIWidthFromUIWidth(timelineVM.Zoom, (newMarkInPos + relativeMarkInUIPos));
                timelineVM.TimelineEventHelper.ScrollTimelineHorizontal(barscrollXPos);
            }

            // SetMarkInPosition checks the range again against the current MarkOut, scrolls, and
            // stores the frame.
            SetMarkInPosition(newMarkInPos);
            timelineVM.TimelineEventHelper.SelectTimerInterval(markInMoveTimer);
        }

        #endregion

        #region MarkOut Dragging

        /// <summary>
        /// "MarkOut" left button down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void markOut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IInputElement timeBarContentContainer = timeBar.FindName("TimeBarContentContainer") as IInputElement;
            // Same preconditions as the mark-in press: the content container must exist and the
            // handle must take the capture.
            if (timeBarContentContainer == null)
                return;

            if (!Mouse.Capture(sender as UIElement))
                return;

            dragStartX = Mouse.GetPosition(timeBarContentContainer).X;
            // Grab offset measured against MarkOut, stored in the same fields the mark-in drag
            // uses.
            mouseDownDelta = (dragStartX - TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.MarkOut));

            if (markOutMoveTimer == null)
            {
                markOutMoveTimer = new DispatcherTimer();
                markOutMoveTimer.Interval = TimeSpan.FromMilliseconds(15);
                markOutMoveTimer.Tick += new EventHandler(markOutMoveTimer_Tick);
            }
            markOutMoveTimer.Start();

            // Undo step for the MarkOut drag, closed by the first of button-up or a tick exit that
            // finds it still started.
            timelineVM.UndoHistory.Start("MarkOut");

            e.Handled = true;
        }

        /// <summary>
        /// "MarkOut" left button up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void markOut_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag like the mark-in button-up: capture release, timer stop, indicators
            // hidden.
            Mouse.Capture(null);
            if (markOutMoveTimer != null)
            {
                markOutMoveTimer.Stop();
            }

            //Hide all magnetic indicator
            if (magneticObjList != null)
            {
                foreach (IMagneticObject<long> targetObj in magneticObjList)
                {
                    targetObj.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }

            // Closes the undo step opened on button-down, unless the tick closed it when capture was lost.
            if (timelineVM.UndoHistory.IsStarted)
            {
                timelineVM.UndoHistory.Commit();
            }

            e.Handled = true;
        }

        /// <summary>
        /// "MarkOut" left button down and mouse moving
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void markOutMoveTimer_Tick(object sender, EventArgs e)
        {
            //Hide all magnetic indicator
            if (magneticObjList != null)
            {
                foreach (IMagneticObject<long> targetObj in magneticObjList)
                {
                    targetObj.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }

            // The button was released without reaching this handle's button-up, so the tick ends
            // the drag and commits the open undo step.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.Capture(null);
                if (markOutMoveTimer != null)
                {
                    markOutMoveTimer.Stop();
                }
                // Closes the undo step opened on button-down, unless button-up closed it.
                if (timelineVM.UndoHistory.IsStarted)
                {
                    timelineVM.UndoHistory.Commit();
                }
                return;
            }

            IInputElement timeTickGrid = this.timeBar.FindName("TimeTickGrid") as IInputElement;
            UIElement markOut = this.timeBar.FindName("MarkOut") as UIElement;

            if (timeTickGrid == null || markOut == null)
            {
                return;
            }

            // Capture was lost to another element, so the drag stops here and the undo step is
            // committed, since no button-up may follow.
            if (!markOut.IsMouseCaptured)
            {
                if (markOutMoveTimer != null)
                {
                    markOutMoveTimer.Stop();
                }
                // Closes the undo step opened on button-down, since button-up may not arrive.
                if (timelineVM.UndoHistory.IsStarted)
                {
                    timelineVM.UndoHistory.Commit();
                }
                return;
            }

            double xPos = Mouse.GetPosition(timeTickGrid).X;
            // A press without movement leaves MarkOut as it is.
            if (DoubleUtilities.AreClose(dragStartX, xPos))
            {
                return;
            }
            double contentWidth = GetTimeBarContentWidth();
            double newMarkOutPos = 0;

            List<IMagneticObject<long>> magnetTargets;
            // As with mark-in, snapping uses the handle position, the pointer minus the grab
            // offset.
            long magnetPos = GetMarkInOutMagnetPos(xPos - mouseDownDelta, out magnetTargets);
            if (timelineVM.IsMagnetSelected && magnetPos != -1)
            {
                newMarkOutPos = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, magnetPos);
            }
            else
            {
                newMarkOutPos = xPos - mouseDownDelta;
            }
            // The lower bound keeps one interval after MarkIn, and the upper bound is the content
            // width. With MarkIn = 4 at zoom 1 the minimum is 5 × 22 = 110 px.
            double minMarkOutPos = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.MarkIn + MIN_MARKIN_MARKOUT_INTERVAL);
            if (newMarkOutPos < minMarkOutPos)
            {
                newMarkOutPos = minMarkOutPos;
            }
            else if (newMarkOutPos > contentWidth)
            {
                newMarkOutPos = contentWidth;
            }

            if (timelineVM.IsMagnetSelected && magnetPos != -1)
            {
                // As with mark-in, a snap target is highlighted only when clamping did not move
                // the handle off it.
                if ((DoubleUtilities.AreClose(newMarkOutPos, TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, magnetPos))) && magnetTargets != null)
                {
                    foreach (IMagneticObject<long> targetObj in magnetTargets)
                    {
                        targetObj.ShowMagnetIndicator(magnetPos, TimelineMagnetAction.Normal);
                        magneticObjList.Add(targetObj);
                    }
                }
            }

            double barscrollXPos = 0;
            double relativeMarkOutUIPos = xPos - TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.MarkOut);

            // At the minimum gap the timeline scrolls to the new handle position plus the
            // pointer's distance from the current MarkOut, rounded to a whole frame.
            if ((timelineVM.MarkOut - timelineVM.MarkIn) == MIN_MARKIN_MARKOUT_INTERVAL)
            {
                barscrollXPos = TimeLineConstant.GetRoundUIWidthFromUIWidth(timelineVM.Zoom, (newMarkOutPos + relativeMarkOutUIPos));
                timelineVM.TimelineEventHelper.ScrollTimelineHorizontal(barscrollXPos);
            }

            // SetMarkOutPosition checks the range again against MarkIn and the content width
            // before storing the frame.
            SetMarkOutPosition(newMarkOutPos);
            timelineVM.TimelineEventHelper.SelectTimerInterval(markOutMoveTimer);
        }

        #endregion

        #region Chapter Marker

        /// <summary>
        /// Time bar mouse right button down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timeBar_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element hit, and its DataContext shows whether a
            // chapter marker was clicked. The field is set before UpdateChapterMarkerStatus runs,
            // so that call sees the new value.
            if ((e.OriginalSource as FrameworkElement).DataContext is ChapterMarkerViewModel)
            {
                _clickedChapterMarker = (e.OriginalSource as FrameworkElement).DataContext as ChapterMarkerViewModel;
            }
            else
            {
                _clickedChapterMarker = null;
            }

            timelineVM.UpdateChapterMarkerStatus();
        }

        #endregion

        #region Work Space

        /// <summary>
        /// Handle the actual width change of time bar content
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimeBarContentActualWidthChanged(object sender, EventArgs e)
        {
            // The marks are re-clamped to the new width only when the user has defined them.
            if (!timelineVM.IsMarkUserDefined)
            {
                return;
            }

            // Content width in frames; for example, 440 px at zoom 1 is 20 frames.
            long contentWidthTime = TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, GetTimeBarContentWidth());
            // A gap below the minimum is treated as a broken state and throws instead of being
            // repaired.
            if ((timelineVM.MarkOut - timelineVM.MarkIn) < MIN_MARKIN_MARKOUT_INTERVAL)
            {
                throw new Exception("MarkOut minus MarkIn  must be larger than or equal to MIN_MARKIN_MARKOUT_INTERVAL.");
            }
            else if (timelineVM.MarkIn > (contentWidthTime - MIN_MARKIN_MARKOUT_INTERVAL))
            {
                // When MarkIn no longer leaves room for one interval inside the content, both
                // marks reset to span the content. With 20 frames and MarkIn = 25, MarkIn becomes
                // 0 and MarkOut 20. Math.Max keeps MarkOut at 1 or more when the width rounds to 0
                // frames.
                timelineVM.MarkIn = 0;
                timelineVM.MarkOut = Math.Max(contentWidthTime, MIN_MARKIN_MARKOUT_INTERVAL);
            }
            else if (timelineVM.MarkOut > contentWidthTime)
            {
                // Otherwise only a MarkOut past the end is pulled back, for example from 30 to 20,
                // and MarkIn stays.
                timelineVM.MarkOut = contentWidthTime;
            }
        }

        /// <summary>
        /// Set mark in to current time
        /// </summary>
        internal void SetCurrentTimeAsMarkIn()
        {
            // Does nothing while the work space is disabled. The current time passes the same
            // range check as a drag, so a time at or past MarkOut is ignored. For example, MarkOut
            // = 10 and current time 12 at zoom 1 give 264 px, above the 198 px limit, and MarkIn
            // stays.
            if (timelineVM.IsWorkSpaceEnabled)
            {
                SetMarkInPosition(TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.CurrentTime));
            }
        }

        /// <summary>
        /// Set mark out to current time
        /// </summary>
        internal void SetCurrentTimeAsMarkOut()
        {
            if (timelineVM.IsWorkSpaceEnabled)
            {
                // Works like the mark-in version. Times below MarkIn plus one interval, or beyond
                // the content width, leave MarkOut unchanged.
                SetMarkOutPosition(TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.CurrentTime));
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Get actual width for the container which contain time ticks
        /// </summary>
        /// <returns></returns>
        private double GetTimeBarContentWidth()
        {
            // Looked up on every call, so the result reflects the container's current layout width
            // in pixels.
            FrameworkElement timeBarContentContainer = this.timeBar.FindName("TimeBarContentContainer") as FrameworkElement;
            return timeBarContentContainer.ActualWidth;
        }

        /// <summary>
        /// Get the time position which should be magneted for moving the time cursor
        /// </summary>
        /// <param name="inputPos">input ui position</param>
        /// <returns>magnet position delyivered </returns>
        internal long GetTimeCursorMagnetPos(double inputPos, out List<IMagneticObject<long>> magnetTargets)
        {
            // -1 means no snap, both in the MagnetHelper result and in this method's return value.
            long magnetPos = -1;
            List<IMagneticObject<long>> allMagnetObjList = new List<IMagneticObject<long>>();

            //Add chapter thumblines to the list
            List<IMagneticObject<long>> chapterMarkerList = new List<IMagneticObject<long>>();
            // Only enabled chapter markers become snap candidates; a null marker collection adds
            // none.
            if (timelineVM.ChapterMarkers != null)
            {
                foreach (ChapterMarkerViewModel chapterMarker in timelineVM.ChapterMarkers)
                {
                    if (chapterMarker.IsEnabled)
                    {
                        chapterMarkerList.Add(chapterMarker);
                    }
                }
            }

            //Add other media to the list
            List<IMagneticObject<long>> clipStartEndList = MagnetHelper.GetMagneticObjectsOnTimeline();

            //Add all targets to one list
            List<IMagneticObject<long>> magneticList = new List<IMagneticObject<long>>();
            // Chapter markers and clip objects are merged into one candidate list; a null clip
            // list adds nothing.
            if (chapterMarkerList != null)
            {
                foreach (IMagneticObject<long> item in chapterMarkerList)
                {
                    magneticList.Add(item);
                }
            }
            if (clipStartEndList != null)
            {
                foreach (IMagneticObject<long> item in clipStartEndList)
                {
                    magneticList.Add(item);
                }
            }

            //Get the magnet pos and targets
            magnetPos = MagnetHelper.SelectMagnetTargets(inputPos, magneticList, out magnetTargets);

            // With the work space enabled, MarkIn and MarkOut also attract the cursor within
            // SNAP_DISTANCE pixels. A strictly closer mark replaces the result and its targets
            // with the view model alone. An equally close mark at the same frame joins the
            // existing targets once.
            if ((timelineVM.IsWorkSpaceEnabled))
            {
                double inMarkDistance = Math.Abs(TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.MarkIn) - inputPos);
                if (inMarkDistance <= TimeLineConstant.SNAP_DISTANCE)
                {
                    // Example at zoom 1 with input 100 px: MarkIn = 4 lies at 88 px, 12 px away,
                    // and is ignored. MarkOut = 5 lies at 110 px, exactly 10 px away, and snaps.
                    if (magnetPos == -1)
                    {
                        magnetPos = timelineVM.MarkIn;
                        magnetTargets = new List<IMagneticObject<long>>() { timelineVM };
                    }
                    else
                    {
                        double distance = Math.Abs(TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, magnetPos) - inputPos);
                        if (inMarkDistance < distance)
                        {
                            magnetPos = timelineVM.MarkIn;
                            magnetTargets = new List<IMagneticObject<long>>() { timelineVM };
                        }
                        else if ((inMarkDistance == distance) && (timelineVM.MarkIn == magnetPos))
                        {
                            if (!magnetTargets.Contains(timelineVM))
                            {
                                magnetTargets.Add(timelineVM);
                            }
                        }
                    }
                }

                // MarkOut is tested after MarkIn, so it competes with whatever the MarkIn test
                // left, including MarkIn itself.
                double outMarkDistance = Math.Abs(TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.MarkOut) - inputPos);
                if (outMarkDistance <= TimeLineConstant.SNAP_DISTANCE)
                {
                    if (magnetPos == -1)
                    {
                        magnetPos = timelineVM.MarkOut;
                        magnetTargets = new List<IMagneticObject<long>>() { timelineVM };
                    }
                    else
                    {
                        double distance = Math.Abs(TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, magnetPos) - inputPos);
                        if (outMarkDistance < distance)
                        {
                            magnetPos = timelineVM.MarkOut;
                            magnetTargets = new List<IMagneticObject<long>>() { timelineVM };
                        }
                        else if ((outMarkDistance == distance) && (timelineVM.MarkOut == magnetPos))
                        {
                            if (!magnetTargets.Contains(timelineVM))
                            {
                                magnetTargets.Add(timelineVM);
                            }
                        }
                    }
                }
            }

            return magnetPos;
        }

        /// <summary>
        /// Get the time position which should be magneted for moving mark in or mark out
        /// </summary>
        /// <param name="inputPos">input ui position</param>
        /// <returns>magnet position delyivered </returns>
        private long GetMarkInOutMagnetPos(double inputPos, out List<IMagneticObject<long>> magnetTargets)
        {
            //Add other media to the list
            List<IMagneticObject<long>> clipStartEndList = MagnetHelper.GetMagneticObjectsOnTimeline();

            //Get the magnet pos and targets
            long magnetPos = MagnetHelper.SelectMagnetTargets(inputPos, clipStartEndList, out magnetTargets);

            // Mark handles snap to clip objects and to the current time, not to chapter markers or
            // the other mark. The current time wins when it is within SNAP_DISTANCE and strictly
            // closer than the MagnetHelper result.
            double currentTimeDistance = Math.Abs(TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.CurrentTime) - inputPos);
            if (currentTimeDistance <= TimeLineConstant.SNAP_DISTANCE)
            {
                if (magnetPos == -1)
                {
                    magnetPos = timelineVM.CurrentTime;
                    magnetTargets = new List<IMagneticObject<long>>() { timelineVM };
                }
                else
                {
                    double distance = Math.Abs(TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, magnetPos) - inputPos);
                    if (currentTimeDistance < distance)
                    {
                        magnetPos = timelineVM.CurrentTime;
                        magnetTargets = new List<IMagneticObject<long>>() { timelineVM };
                    }
                    else if ((currentTimeDistance == distance) && (timelineVM.CurrentTime == magnetPos))
                    {
                        // On a tie at the same frame, the view model joins the MagnetHelper
                        // targets, so both get highlighted.
                        magnetTargets.Add(timelineVM);
                    }
                }
            }

            return magnetPos;
        }

        /// <summary>
        /// Set Mark In UI position
        /// </summary>
        /// <param name="posX">position</param>
        private bool SetMarkInPosition(double posX)
        {
            double timeBarContentWidthPx = GetTimeBarContentWidth();
            // Accepted range is 0 up to one interval before MarkOut, both ends included. Outside
            // it the method returns false and changes nothing, which is how SetCurrentTimeAsMarkIn
            // ignores out-of-range times.
            double maxMarkInPosX = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.MarkOut - MIN_MARKIN_MARKOUT_INTERVAL);

            if (posX >= 0 && posX <= maxMarkInPosX)
            {
                // The scroll target is rounded to a whole frame: 30 px at zoom 1 is 1.36 frames,
                // which rounds to 1, giving 22 px.
                double barscrollXPos = TimeLineConstant.GetRoundUIWidthFromUIWidth(timelineVM.Zoom, posX);
                timelineVM.TimelineEventHelper.ScrollTimelineHorizontal(barscrollXPos);

                // MarkIn is stored in frames with the same rounding, so a pixel position between
                // frames lands on the nearest frame.
                timelineVM.MarkIn = TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, posX);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set Mark Out UI position
        /// </summary>
        /// <param name="posX">position</param>
        private bool SetMarkOutPosition(double posX)
        {
            double timeBarContentWidthPx = GetTimeBarContentWidth();
            // Accepted range runs from one interval after MarkIn up to the content width, both
            // ends included. Outside it nothing changes and false is returned.
            double minMarkOutPosX = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.MarkIn + MIN_MARKIN_MARKOUT_INTERVAL);

            if (posX >= minMarkOutPosX && posX <= timeBarContentWidthPx)
            {
                double barscrollXPos = TimeLineConstant.GetRoundUIWidthFromUIWidth(timelineVM.Zoom, posX);
                timelineVM.TimelineEventHelper.ScrollTimelineHorizontal(barscrollXPos);

                // MarkOut is stored as the nearest frame to the pixel position, after the timeline
                // has scrolled to that frame.
                timelineVM.MarkOut = TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, posX);
                return true;
            }

            return false;
        }
        #endregion
    }

    #region TimeLineConstant

    /// <summary>
    /// Constant data for Timeline
    /// </summary>
    public static class TimeLineConstant
    {
        #region Constant Data

        /// <summary>
        /// the length which one frame unit mapped in UI
        /// </summary>
        public static readonly int ONE_FRAME_WIDTH = 22;

        /// <summary>
        /// total timeline seconds by default
        /// </summary>
        private static readonly int DEFAULT_TIMELINE_SECONDS = 10 * 60 + 1;

        /// <summary>
        /// the min height of track
        /// </summary>
        public static readonly int MIN_TRACK_HEIGHT = 18;

        /// <summary>
        /// the large height of track
        /// </summary>
        public static readonly int LARGE_TRACK_HEIGHT = 55;

        /// <summary>
        /// the max height of tracks
        /// </summary>
        public static readonly int MAX_TRACK_HEIGHT = 240;

        /// <summary>
        /// the height of transition
        /// </summary>
        public static readonly int TRANSITION_HEIGHT = 18;

        /// <summary>
        /// minimum duration of chapter in number of frames   
        /// </summary>
        public static readonly int MIN_CHAPTER_DURATION = 1;

        /// <summary>
        /// snap distance in pixels
        /// </summary>
        public static readonly double SNAP_DISTANCE = 10;

        /// <summary>
        /// max zoom in times from appropriate zoom
        /// </summary>
        public static readonly double MAX_ZOOM_RATE = 0.9;

        /// <summary>
        /// min duration of transition
        /// </summary>
        public static readonly long MIN_TRANSITION_DURATION = 1;

        /// <summary>
        /// Min clip width to show media's thumbnail
        /// if the clip's width is less than the value, don't show thumbnail
        /// </summary>
        public static readonly long MIN_THUMBNAIL_SHOW_WIDTH = 10;

        /// <summary>
        /// the min height of timeline
        /// </summary>
        public static readonly double MIN_TIMELINE_HEIGHT = 233;

        /// <summary>
        /// the min height of storyboard
        /// </summary>
        public static readonly double MIN_STORYBOARD_HEIGHT = 266;

        /// <summary>
        /// storyboard portrait height
        /// </summary>
        public static readonly double STORYBOARD_PORTRAIT_HEIGHT = 80;

        /// <summary>
        /// the max height of timeline
        /// </summary>
        public static readonly double MAX_TIMELINE_HEIGHT = -267;

        /// <summary>
        /// the max height of storyboard
        /// </summary>
        public static readonly double MAX_STORYBOARD_HEIGHT = 363;

        #endregion

        #region Static Method

        /// <summary>
        /// Convert UI height to track height
        /// </summary>
        /// <param name="heightType">the track heigth type</param>
        /// <param name="trackType">the track view model type</param>
        /// <returns></returns>
        public static double GetTrackHeightByType(TrackHeight heightType, TrackViewModelType trackType)
        {
            double height = 0;
            // Maps a height setting to pixels: Min gives 18, Default gives 55 for video tracks and
            // 18 for others, Max gives 55, and Hidden gives 0. Any other value leaves the initial
            // 0.
            switch (heightType)
            {
                case TrackHeight.Min:
                    height = (double)MIN_TRACK_HEIGHT;
                    break;
                case TrackHeight.Default:
                    if (trackType == TrackViewModelType.VideoTrack)
                    {
                        height = (double)LARGE_TRACK_HEIGHT;
                    }
                    else
                    {
                        height = (double)MIN_TRACK_HEIGHT;
                    }
                    break;
                case TrackHeight.Max:
                    height = (double)LARGE_TRACK_HEIGHT;
                    break;
                case TrackHeight.Hidden:
                    height = (double)0;
                    break;
            }
            return height;
        }

        /// <summary>
        /// Get the min time
        /// </summary>
        /// <param name="frameRate"></param>
        /// <returns></returns>
        public static long GetMinTime(double frameRate)
        {
            // Frame count of the default timeline length at this rate. The rate is rounded up
            // first, so 29.97 gives 30 × 601 = 18030 frames.
            return (long)(Math.Ceiling(frameRate) * DEFAULT_TIMELINE_SECONDS);
        }

        /// <summary>
        /// Get scrollviewer time.
        /// </summary>
        /// <param name="time"></param>
        /// <param name="frameRate"></param>
        /// <returns></returns>
        public static long GetScrollViewerTime(long time, double frameRate)
        {
            // Dividing by 0.9 adds room beyond the given time, and any result at or below the
            // minimum is raised to it. At 30 fps, 18000 frames become 20000, while 9000 become
            // 10000 and are raised to 18030.
            long scrollViewerTime = (long)(time / MAX_ZOOM_RATE);
            if (scrollViewerTime <= GetMinTime(frameRate))
            {
                return GetMinTime(frameRate);
            }

            return scrollViewerTime;
        }

        /// <summary>
        /// Convert width in UI to time length in media.
        /// </summary>
        /// <param name="zoom"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static long ConvertUIWidthToTime(double zoom, double width)
        {
            // Pixels to frames: width ÷ 22 ÷ zoom, rounded with Math.Round's default
            // round-half-to-even rule. At zoom 1, 33 px (1.5) gives 2, 55 px (2.5) gives 2, and 77
            // px (3.5) gives 4.
            return (long)Math.Round(width / (double)ONE_FRAME_WIDTH / zoom);
        }

        /// <summary>
        /// Convert time length in media to width in UI.
        /// </summary>
        /// <param name="zoom"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static double ConvertTimeToUIWidth(double zoom, long time)
        {
            // Frames to pixels: time × 22 is computed as a long, then multiplied by the zoom. For
            // example, 10 frames at zoom 0.5 give 110 px.
            return (double)(time * ONE_FRAME_WIDTH * zoom);
        }

        /// <summary>
        /// Get round UI width for specific width.
        /// </summary>
        /// <param name="zoom"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static double GetRoundUIWidthFromUIWidth(double zoom, double width)
        {
            // Snaps a pixel width to the nearest whole frame by a round trip through frames, with
            // the same rounding as ConvertUIWidthToTime.
            return ConvertTimeToUIWidth(zoom, (long)Math.Round(width / (double)ONE_FRAME_WIDTH / zoom));
        }

        /// <summary>
        /// Convert audio simple from db to double value
        /// </summary>
        /// <param name="db"></param>
        /// <param name="interval">the max-min per track</param>
        /// <returns></returns>
        public static double AudioLevelToDouble(double db, double interval)
        {
            // Decibels to amplitude: 10^(dB/20) scaled by half the interval. 0 dB with interval 2
            // gives 1, and each −20 dB divides the result by 10.
            return Math.Pow(10, db / 20) * interval / 2.0;
        }

        /// <summary>
        /// Convert audio simple from double to db value
        /// </summary>
        /// <param name="d"></param>
        /// <param name="interval">the max-min per track</param>
        /// <returns></returns>
        public static double DoubleToAudioLevel(double d, double interval)
        {
            double db = 0;
            // Inverse of AudioLevelToDouble, capped at +6 dB. With interval 2, d = 1 gives 0 dB,
            // and d = 4 gives about 12 dB, which is capped to 6. A non-positive interval returns
            // 0, and d = 0 gives negative infinity from Math.Log10.
            if (interval > 0)
            {
                db = 20 * ((Math.Log10(Math.Abs(2 * d / interval))));
                if (db > 6)
                {
                    db = 6;
                }
            }
            return db;
        }
        #endregion
    }
    #endregion
}
