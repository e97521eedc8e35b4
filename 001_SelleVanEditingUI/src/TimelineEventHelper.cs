using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.NVResources;
using System.IO;
using Ellemex.License;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Holds the input state for one timeline element and one view model, both given to the
    /// constructor; no handler is live until AttachUIEvent runs.
    /// </summary>
    public class TimelineEventHelper : IEventHelper, IDragDropHandler
    {
        /// <summary>
        /// Polling intervals in milliseconds for the time-cursor drag timer: SelectTimerInterval
        /// picks 15 while the pointer is inside the time bar viewport and 200 once it leaves it, so
        /// edge auto-scrolling advances in slower steps.
        /// </summary>
        internal const int SHORT_DRAG_TIME = 15;
        internal const int LONG_DRAG_TIME = 200;

        /// <summary>
        /// Bit mask of asset types compared with a bitwise AND against the first dragged item's
        /// type; a non-empty intersection makes the drag handlers publish the drag-assets tip to
        /// the info field.
        /// </summary>
        private static AssetType TipSupportMediaTypes = (AssetType)8383;

        #region single instance
        /// <summary>
        /// The view model that the handlers read zoom, current time, tool and track data from, and
        /// write selection, time and zoom limits into.
        /// </summary>
        private readonly TimelineViewModel timelineVM;
        #endregion

        #region fields
        /// <summary>
        /// Root element of the timeline view; the part lookups go through FindName on it, so the
        /// template must keep the names used here.
        /// </summary>
        private FrameworkElement timeline;
        /// <summary>
        /// Set by AttachUIEvent; besides scrolling, its actual width is the basis of the
        /// minimum-zoom calculations.
        /// </summary>
        private ScrollViewer trackContentViewer;
        /// <summary>
        /// Width of the content viewer's vertical scroll bar, captured at attach and subtracted
        /// from the viewer width so zoom limits use the area actually left for tracks.
        /// </summary>
        private double trackContentViewerVerticalScrollBarWidth = 0;
        /// <summary>
        /// Created on the first press on the time cursor and reused afterwards; while running it
        /// re-reads the mouse and moves the cursor on each tick.
        /// </summary>
        private DispatcherTimer timeCursorTimer;

        //the delta of the mouse position from the cursor position in a range of a TtickHelper
        private double mouseDownDelta = 0;

        /// <summary>
        /// Result of the most recent QueryCanDrop checks during an internal drag; OnDrop refuses
        /// the drop when it is false.
        /// </summary>
        private bool _isAllowDrop = true;

        /// <summary>
        /// Insert-line adorner created in AttachUIEvent; UpdateDraggingLine and
        /// SetInsertLineVisibility dereference it, so they may only be called after attach.
        /// </summary>
        private DraggingLineAdroner _insertLine;

        /// <summary>
        /// Set by OnDragEnter from whether the data carries DragAssets or a MoveItem; OnDragOver
        /// returns at once with the Link effect while it is false.
        /// </summary>
        private bool _isValidDropObjects = false;

        /// <summary>
        /// True from a Select-tool mouse-down on the tracks until FinishRectSelect; the move, up
        /// and capture-lost handlers act only while it is set.
        /// </summary>
        private bool _isSelecting = false;

        /// <summary>
        /// Created on the first rectangle selection, then re-added to the adorner layer at each new
        /// selection and removed again by FinishRectSelect.
        /// </summary>
        private RectangleSelectAdorner _rectSelectAdorner;

        /// <summary>
        /// Half-second timer that undoes ForceForbiddenCursor: its first tick stops it and restores
        /// the arrow cursor.
        /// </summary>
        private DispatcherTimer _cursorTimer;

        /// <summary>
        /// Anchor for shift-range selection; held through a WeakReference so the anchor alone does
        /// not keep a view model alive, which is why readers check IsAlive and Target.
        /// </summary>
        private WeakReference _lastClickedItem = new WeakReference(null);

        /// <summary>
        /// Created lazily by DrawWaveform; its state-changed event routes finished results to the
        /// matching waveform drawers.
        /// </summary>
        WaveformProducer waveformProducer = null;

        /// <summary>
        /// Objects whose magnet indicator was shown while dragging the time cursor; the timer tick
        /// and the mouse-up walk it to hide those indicators again.
        /// </summary>
        List<IMagneticObject<long>> magneticObjList = new List<IMagneticObject<long>>();
        #endregion
        /// <summary>
        /// Only stores the view and view model and prepares the forbidden-cursor timer; input is
        /// not handled until AttachUIEvent hooks the template parts.
        /// </summary>
        public TimelineEventHelper(FrameworkElement timelineUI, TimelineViewModel timelineViewModel)
        {
            this.timeline = timelineUI;
            this.timelineVM = timelineViewModel;

            // Configured but not started here; ForceForbiddenCursor starts it.
            _cursorTimer = new DispatcherTimer();
            _cursorTimer.Interval = TimeSpan.FromSeconds(0.5);
            _cursorTimer.Tick += _cursorTimer_Tick;
        }

        #region Timeline related
        #region UI events
        /// <summary>
        /// Ends a time-cursor drag: releasing capture and stopping the timer stops further cursor
        /// moves, and the indicators shown during the drag are hidden. Marking the event handled
        /// stops the button-up from routing further.
        /// </summary>
        private void timeCursor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //get the mouse end
            Mouse.Capture(null);
            if (timeCursorTimer != null)
            {
                timeCursorTimer.Stop();
            }

            if (magneticObjList != null)
            {
                foreach (IMagneticObject<long> obj in magneticObjList)
                {
                    obj.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Starts a time-cursor drag without making the cursor jump: the distance between the press
        /// point and the cursor's own pixel position is remembered and subtracted from later
        /// pointer positions.
        /// </summary>
        private void timeCursor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //get the position of mouse down, for calibration

            Grid container = timeline.FindName("TimeBarContentContainer") as Grid;
            if (container == null)
            {
                return;
            }

            // Example: the current time drawn at 300 px and a press at 304 px give a delta of 4,
            // so a later pointer at 404 px places the cursor at 400 px.
            mouseDownDelta = Mouse.GetPosition(container).X - TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.CurrentTime);

            //get the mouse capture
            Mouse.Capture((IInputElement)sender);
            // The timer is built once with the short interval and the tick handler; later presses
            // only restart it.
            if (timeCursorTimer == null)
            {
                timeCursorTimer = new DispatcherTimer();
                timeCursorTimer.Interval = TimeSpan.FromMilliseconds(SHORT_DRAG_TIME);
                timeCursorTimer.Tick += timeCursorTimer_Tick;
            }
            timeCursorTimer.Start();

            e.Handled = true;
        }


        /// <summary>
        /// Moves the time cursor from a timer rather than from MouseMove, so the cursor keeps being
        /// repositioned and the view keeps scrolling at a steady rate even when the pointer stands
        /// still.
        /// </summary>
        private void timeCursorTimer_Tick(object sender, EventArgs e)
        {
            //hide magnetIndicators
            if (magneticObjList != null)
            {
                // Indicators from the previous tick are hidden first so only the snap found in
                // this tick stays highlighted.
                foreach (IMagneticObject<long> obj in magneticObjList)
                {
                    obj.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }

            //even if a mouse is up, it still capture the events, need to handle it
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                //need to release the mouse
                Mouse.Capture(null);

                // This path ends the drag whenever the button is found released at tick time,
                // independent of the mouse-up handler.
                if (timeCursorTimer != null)
                {
                    timeCursorTimer.Stop();
                }

                return;
            }

            // Both parts are looked up on each tick; if either is missing the tick does nothing
            // while the timer keeps running.
            Grid tickGrid = timeline.FindName("TimeTickGrid") as Grid;
            UIElement cursorMarker = timeline.FindName("TimeCursor") as UIElement;
            if (tickGrid == null || cursorMarker == null)
            {
                return;
            }

            //did't capture the marker, return
            if (!cursorMarker.IsMouseCaptured)
            {
                // If capture has moved to another element, this tick leaves the cursor where it
                // is.
                return;
            }

            //get mouse position
            double positionX = Mouse.GetPosition(tickGrid).X - mouseDownDelta;


            #region magnet
            //update cursor position
            if (timelineVM.IsMagnetSelected)
            {
                // GetTimeCursorMagnetPos returns -1 when no magnet point is found, otherwise the
                // snap time and, through magnetObjs, the objects that produced it.
                List<IMagneticObject<long>> magnetObjs;
                //get magnet position, this position will use for update, cause it is already rounded in the calculation of GetTimeCursorMagnetPos
                long magnetTime = timelineVM._tbHelper.GetTimeCursorMagnetPos(positionX, out magnetObjs);

                //found a magnet points
                if (magnetTime != -1)
                {
                    // On a snap the raw pointer position is replaced by the snap time's pixel
                    // position at the current zoom, so the cursor lands exactly on the magnet
                    // point.
                    positionX = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, magnetTime);
                    if (magnetObjs != null)
                    {
                        foreach (IMagneticObject<long> obj in magnetObjs)
                        {
                            obj.ShowMagnetIndicator(magnetTime, TimelineMagnetAction.Normal);
                            // Remembered so the next tick or the mouse-up can hide this indicator.
                            magneticObjList.Add(obj);
                        }
                    }
                }
            }
            #endregion

            // MoveTimeCursor clamps, rounds, scrolls the view and updates CurrentTime in one step.
            MoveTimeCursor(positionX);
            // Re-chooses the tick interval after each move, so leaving the time bar viewport slows
            // the polling to 200 ms and returning to it speeds it up again.
            SelectTimerInterval(timeCursorTimer);
        }

        /// <summary>
        /// Hover marker for the track area: it follows the pointer only while the pointer lies
        /// inside the viewport; outside, the marker keeps its last position and visibility.
        /// </summary>
        private void timelineTracks_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ScrollViewer content = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            Rectangle cursorMarker = timeline.FindName("CursorMarker") as Rectangle;
            if (content == null || cursorMarker == null)
            {
                return;
            }

            double w = content.ViewportWidth;
            double h = content.ViewportHeight;
            double x = e.GetPosition(content).X;
            double y = Mouse.GetPosition(content).Y;

            // The right limit subtracts the marker width so the marker never overhangs the
            // viewport; with an 800 px viewport and a 2 px marker, x must be between 0 and 798.
            if (x >= 0 && x <= (w - cursorMarker.ActualWidth) && y >= 0 && y <= h)
            {
                Thickness thickness = new Thickness(x, 0, 0, 0);
                cursorMarker.Margin = thickness;
                cursorMarker.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same marker-follow rule as over the tracks, measured against the time bar scroll viewer
        /// that raised the event.
        /// </summary>
        private void timeBarScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ScrollViewer container = (ScrollViewer)sender;
            Rectangle cursorMarker = timeline.FindName("CursorMarker") as Rectangle;
            if (cursorMarker == null)
            {
                return;
            }

            double w = container.ViewportWidth;
            double h = container.ViewportHeight;
            double x = e.GetPosition(container).X;
            double y = Mouse.GetPosition(container).Y;

            if (x >= 0 && x <= (w - cursorMarker.ActualWidth) && y >= 0 && y <= h)
            {
                Thickness thickness = new Thickness(x, 0, 0, 0);
                cursorMarker.Margin = thickness;
                cursorMarker.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Recomputes the lowest zoom so the whole timeline, invisible items included, fits the
        /// resized viewer: the base width is the timeline's pixel width at zoom argument 1, and
        /// MinZoom is the base-2 logarithm of viewport width over that base width.
        /// </summary>
        private void trackContentViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double tempBaseTimeInUIwidth = TimeLineConstant.ConvertTimeToUIWidth(1, TimeLineConstant.GetScrollViewerTime(timelineVM.DurationWithInvisilbleItems, FrameRate));

            // The size delta is added to the current viewport width to estimate the viewport after
            // the resize. Example: viewport 1000 growing by 200 with base width 4800 gives
            // 1200/4800 = 0.25, so MinZoom becomes -2.
            double tempMinZoomratio = ((sender as ScrollViewer).ViewportWidth + e.NewSize.Width - e.PreviousSize.Width) / tempBaseTimeInUIwidth;
            if (tempMinZoomratio <= 0)
            {
                // A non-positive estimate would leave the logarithm undefined, so the viewer width
                // minus the vertical scroll bar is used instead.
                tempMinZoomratio = (trackContentViewer.ActualWidth - trackContentViewerVerticalScrollBarWidth) / tempBaseTimeInUIwidth;
            }
            timelineVM.MinZoom = Math.Log(tempMinZoomratio, 2.0);
        }

        /// <summary>
        /// Hooked only while the time displayer's value is being dragged, so each value step keeps
        /// the time cursor on screen.
        /// </summary>
        private void EditorValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollKeepTimeCursorVisible();
        }

        /// <summary>
        /// Frame rate of the current editing solution, needed to turn the timeline duration into a
        /// scroll-viewer time.
        /// </summary>
        private double FrameRate
        {
            get
            {
                return EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
            }
        }

        #endregion

        #region Synchronize UI
        /// <summary>
        /// Keeps the track header and the time bar aligned with the track content: vertical
        /// scrolling is mirrored to the header and horizontal scrolling to the time bar. The local
        /// timeline is the sender, so names are resolved from the content viewer the handler is
        /// hooked to.
        /// </summary>
        private void TrackContentViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            FrameworkElement timeline = (FrameworkElement)sender;
            ScrollViewer sc_HeaderTrack = timeline.FindName("Timeline_HeaderTrackScrollViewer") as ScrollViewer;
            ScrollViewer sc_TimeBar = timeline.FindName("TimeBarContainer") as ScrollViewer;
            if (sc_HeaderTrack == null || sc_TimeBar == null)
            {
                return;
            }

            // Only an axis that actually changed is forwarded, so a pure vertical scroll leaves
            // the time bar alone.
            if (e.VerticalChange != 0)
            {
                sc_HeaderTrack.ScrollToVerticalOffset(e.VerticalOffset);
            }
            if (e.HorizontalChange != 0)
            {
                sc_TimeBar.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        //When the cursor ~reach the bounder of the TimelineTracks, the cursorMarker will be hided..
        private void TimeCursorMouseMove(object sender, MouseEventArgs e)
        {
            // While the left button is held over the time cursor the hover marker is hidden; it is
            // shown again not here but by the tick grid's mouse-up and mouse-move handlers.
            Rectangle cursorMarker = ((FrameworkElement)sender).FindName("CursorMarker") as Rectangle;
            if (cursorMarker == null)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                cursorMarker.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Pressing on the tick grid hides the hover marker for the length of the press; the
        /// matching button-up shows it again.
        /// </summary>
        private void TimeTickGridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Rectangle cursorMarker = ((FrameworkElement)sender).FindName("CursorMarker") as Rectangle;
            if (cursorMarker == null)
            {
                return;
            }

            cursorMarker.Visibility = Visibility.Hidden;
        }

        private void TimeTickGridPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Rectangle cursorMarker = ((FrameworkElement)sender).FindName("CursorMarker") as Rectangle;
            if (cursorMarker == null)
            {
                return;
            }

            cursorMarker.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Makes the marker's visibility follow the button state on each move over the tick grid,
        /// so a move with the button up shows the marker even without the button-up handler.
        /// </summary>
        private void TimeTickGridPreviewMouseMove(object sender, MouseEventArgs e)
        {
            Rectangle cursorMarker = ((FrameworkElement)sender).FindName("CursorMarker") as Rectangle;
            if (cursorMarker == null)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                cursorMarker.Visibility = Visibility.Hidden;
            }
            else
            {
                cursorMarker.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Dragging on the time displayer hides the hover marker, as dragging the time cursor does.
        /// </summary>
        private void TimeDisplayerMouseMove(object sender, MouseEventArgs e)
        {
            Rectangle cursorMarker = ((FrameworkElement)sender).FindName("CursorMarker") as Rectangle;
            if (cursorMarker == null)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                cursorMarker.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Subscribes for the length of one value drag; the removal in the completed handler works
        /// with a new delegate instance because delegates compare equal by target and method.
        /// </summary>
        private void TimeDisplayerDragStarted(object sender, RoutedEventArgs e)
        {
            ((Common.ValueEditor)sender).ValueChanged += new RoutedPropertyChangedEventHandler<double>(EditorValueChanged);
        }
        private void TimeDisplayerDragCompleted(object sender, RoutedEventArgs e)
        {
            ((Common.ValueEditor)sender).ValueChanged -= new RoutedPropertyChangedEventHandler<double>(EditorValueChanged);
        }
        /// <summary>
        /// A typed time value may lie outside the viewport, so the view is re-centred on the cursor
        /// when needed.
        /// </summary>
        private void TimeDisplayerTextInput(object sender, RoutedEventArgs e)
        {
            ScrollKeepTimeCursorVisible();
        }
        /// <summary>
        /// Starting to edit the time value pauses the preview's main playback first.
        /// </summary>
        private void TimeDisplayerValueEditStart(object sender, RoutedEventArgs e)
        {
            EditingViewSolution.PreivewView.MainPlayback.Pause();
        }

        #endregion
        #endregion


        #region IEventHelper Members

        /// <summary>
        /// Exist only while a drop's items are being added; ShowProgressDialog creates them and the
        /// queued close in _progressDialog_SourceInitialized sets both back to null.
        /// </summary>
        private ProgressDlg _progressDialog;
        private ProgressEventViewModel<int> _progressViewModel;

        #region UI events

        #region Select
        //Mouse Up related
        private void timelineTracks_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // FinishRectSelect runs before the capture is released; because it unhooks the
            // capture-changed handler, the release does not finish the selection a second time.
            if (timelineVM.SelectedTool == ToolButtonValue.Select && _isSelecting)
            {
                UIElement sdr = sender as UIElement;
                FinishRectSelect(sdr);
                if (sdr.IsMouseCaptured)
                {
                    sdr.ReleaseMouseCapture();
                }
            }
        }

        //mouse move related
        private void timelineTracks_PreviewMouseMove_Selection(object sender, MouseEventArgs e)
        {
            // Updates the rubber band while selecting. The pointer is clamped to the tracks
            // element, so with width 1200 an x of -30 becomes 0 and 1500 becomes 1200, and
            // selection and auto-scroll are recomputed only when the clamped end point changed.
            if (timelineVM.SelectedTool == ToolButtonValue.Select && _isSelecting)
            {
                FrameworkElement sdr = sender as FrameworkElement;
                if (sdr != null)
                {
                    Point p = Mouse.GetPosition(sdr);
                    p.X = Math.Min(sdr.ActualWidth, Math.Max(0, p.X));
                    p.Y = Math.Min(sdr.ActualHeight, Math.Max(0, p.Y));
                    if (p.X != _rectSelectAdorner.EndPoint.X || p.Y != _rectSelectAdorner.EndPoint.Y)
                    {
                        _rectSelectAdorner.EndPoint = p;
                        UpdateRectSelect();

                        //auto scroll timeline
                        ScrollTimelineHorizontal(p.X);
                        ScrollTimelineVertical(p.Y);
                    }
                }
            }
        }

        //Mouse Down
        private void timelineTracks_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a rubber-band selection with the Select tool: the adorner begins as a
            // zero-size rectangle at the press point, the tracks capture the mouse so moves
            // outside them still arrive, and the existing selection is cleared.
            if (timelineVM.SelectedTool == ToolButtonValue.Select)
            {
                UIElement sdr = sender as UIElement;
                Point p = Mouse.GetPosition(sdr);
                AdornerLayer al = AdornerLayer.GetAdornerLayer(sdr);
                if (_rectSelectAdorner == null)
                {
                    _rectSelectAdorner = new RectangleSelectAdorner(sdr, Brushes.Black, Brushes.White, 2.0, 1.0);
                }

                // Added to the adorner layer at each start and removed in FinishRectSelect, so one
                // instance is reused across selections.
                al.Add(_rectSelectAdorner);
                _rectSelectAdorner.StartPoint = p;
                _rectSelectAdorner.EndPoint = p;
                _isSelecting = true;

                sdr.CaptureMouse();
                // Hooked per selection so losing capture without a button-up still ends the
                // selection; FinishRectSelect unhooks it.
                sdr.IsMouseCapturedChanged += new DependencyPropertyChangedEventHandler(timelineTracks_IsMouseCapturedChanged);

                BeginRectSelect();
            }
        }

        /// <summary>
        /// Finishes the selection only when capture was lost during an active Select-tool
        /// selection.
        /// </summary>
        private void timelineTracks_IsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (timelineVM.SelectedTool == ToolButtonValue.Select && _isSelecting && (bool)e.NewValue == false)
            {
                FinishRectSelect(sender as UIElement);
            }
        }
        #endregion
        #endregion

        #endregion

        #region IEventHelper Members

        /// <summary>
        /// Passes the current operate mode to the insert-line adorner before moving it, so the line
        /// is drawn for the mode chosen by the modifier keys.
        /// </summary>
        internal void UpdateDraggingLine(double offset, List<double> arrowPoints)
        {
            _insertLine.TrackOperateMode = _operateMode;
            _insertLine.Update(offset, arrowPoints);
        }

        #region update related
        /// <summary>
        /// Same minimum-zoom formula as the size-changed handler but with the current viewer width.
        /// Example: viewer 1000 px, scroll bar 17 px and base width 3932 px give 983/3932 = 0.25,
        /// so MinZoom = -2.
        /// </summary>
        internal void UpdateZoomBar()
        {
            double tempBaseTimeInUIwidth = TimeLineConstant.ConvertTimeToUIWidth(1, TimeLineConstant.GetScrollViewerTime(timelineVM.DurationWithInvisilbleItems, FrameRate));
            //get the min
            double tempMinZoomratio = (trackContentViewer.ActualWidth - trackContentViewerVerticalScrollBarWidth) / tempBaseTimeInUIwidth;
            timelineVM.MinZoom = Math.Log(tempMinZoomratio, 2.0);
        }

        /// <summary>
        /// Fits the whole timeline into the viewer and scrolls to its start; nothing happens for an
        /// empty timeline, which also keeps a zero duration out of the division.
        /// </summary>
        internal void ZoomToView()
        {
            //zoom to view
            if (timelineVM.DurationWithInvisilbleItems > 0)
            {
                // The duration is divided by MAX_ZOOM_RATE and truncated; a duration shorter than
                // MAX_ZOOM_RATE gives 0 here, a positive viewer width divided by it yields
                // infinity, and the cap below turns that into 1.
                long temptime = (long)(timelineVM.DurationWithInvisilbleItems / TimeLineConstant.MAX_ZOOM_RATE);

                // Ratio of available pixels to the pixels the scaled duration needs at
                // ONE_FRAME_WIDTH per unit.
                double tempZoomratio = (trackContentViewer.ActualWidth - trackContentViewerVerticalScrollBarWidth) /
                    temptime / TimeLineConstant.ONE_FRAME_WIDTH;

                // Capped at 1 so fitting never asks for a ZoomBarValue above 0.
                tempZoomratio = Math.Min(1, tempZoomratio);

                // ZoomBarValue is stored as a base-2 logarithm; a ratio of 0.5 becomes -1.
                timelineVM.ZoomBarValue = Math.Log(tempZoomratio, 2.0);

                // Position 0 is at or left of any offset, so this scrolls the content and the time
                // bar back to their start when they are not there already.
                ScrollTimelineHorizontal(0);
            }
        }

        internal void SetInsertLineVisibility(bool bVisible)
        {
            if (bVisible == false)
            {
                _insertLine.Visibility = Visibility.Hidden;
            }
            else
            {
                _insertLine.Visibility = Visibility.Visible;
            }
        }
        #endregion
        #region scroll related
        //update the timer's interval, x < 0, set timer to be 200
        internal void SelectTimerInterval(DispatcherTimer timer)
        {
            ScrollViewer sc_TimeBar = timeline.FindName("TimeBarContainer") as ScrollViewer;
            if (sc_TimeBar == null)
            {
                return;
            }

            double x = Mouse.GetPosition(sc_TimeBar).X;

            // Outside the viewport on either side the drag timer slows to LONG_DRAG_TIME; inside
            // it runs at SHORT_DRAG_TIME.
            if (x > sc_TimeBar.ViewportWidth || x < 0)
            {
                timer.Interval = (TimeSpan.FromMilliseconds(LONG_DRAG_TIME));
            }
            else
            {
                timer.Interval = (TimeSpan.FromMilliseconds(SHORT_DRAG_TIME));
            }
        }

        /// <summary>
        /// Moves the time cursor to a pixel position: the position is clamped to the content width,
        /// rounded through GetRoundUIWidthFromUIWidth, scrolled into view and converted back to a
        /// time. Example: with content 5000 px wide, a request of 5200 px is clamped to 5000 before
        /// rounding.
        /// </summary>
        internal void MoveTimeCursor(double requiredPositionX)
        {
            double totalUIWidth = GetTimelineContentWidth();

            if (requiredPositionX < 0)
            {
                requiredPositionX = 0;
            }
            else if (requiredPositionX > totalUIWidth)
            {
                requiredPositionX = totalUIWidth;
            }

            double tempPositionX = TimeLineConstant.GetRoundUIWidthFromUIWidth(timelineVM.Zoom, requiredPositionX);

            ScrollTimelineHorizontal(tempPositionX);

            long temptime = TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, tempPositionX);
            // CurrentTime is set only when the rounded time differs, so repeated ticks at the same
            // spot cause no updates.
            if (timelineVM.CurrentTime!=temptime)
            {
                timelineVM.SetCurrentTime(temptime);
            }
        }

        internal void ScrollKeepHorizontalMiddle()
        {
            ScrollKeepView(timelineVM.CurrentTime);
        }

        /// <summary>
        /// Scrolls so that viewTime sits in the middle of the viewport, using
        /// ScrollTimelineHorizontal's edge rule to get there.
        /// </summary>
        internal void ScrollKeepView(long viewTime)
        {
            //make the in the middle of the width
            if (timeline == null)
            {
                return;
            }

            ScrollViewer trackScrollViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            double cursorPositionX = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, viewTime);
            double pos = trackScrollViewer.ContentHorizontalOffset;
            double width = trackScrollViewer.ViewportWidth;
            double middle = pos + width / 2;
            // gap is how far the target lies from the viewport middle; positive means right of it.
            double gap = cursorPositionX - middle;

            if (gap >= 0)
            {
                // Asking for a point gap pixels past the right edge makes ScrollTimelineHorizontal
                // set the offset to that point minus the width, i.e. pos + gap. Example: pos 1000,
                // width 800, target 1700: middle 1400, gap 300, request 2100, new offset 1300,
                // whose middle is 1700. A gap of 0 asks for the right edge itself, which counts as
                // visible, so nothing scrolls.
                ScrollTimelineHorizontal((int)(pos + width + gap));
            }
            else
            {
                // With a negative gap, pos + gap lies left of the viewport, so the offset becomes
                // pos + gap and the target again ends up in the middle.
                ScrollTimelineHorizontal((int)(pos + gap));
            }
        }

        /// <summary>
        /// Puts viewTime at the left edge of the content viewer; the time bar follows through the
        /// ScrollChanged handler.
        /// </summary>
        internal void ScrollKeepHorizontalOffsetView(long viewTime)
        {
            //make the in the middle of the width
            if (timeline == null)
            {
                return;
            }

            ScrollViewer trackScrollViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            double cursorPositionX = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, viewTime);

            trackScrollViewer.ScrollToHorizontalOffset(cursorPositionX);
        }

        /// <summary>
        /// Scrolls only when positionX is outside [HorizontalOffset, HorizontalOffset +
        /// ViewportWidth], both edges counting as visible. The content viewer and the time bar are
        /// scrolled together here rather than through ScrollChanged.
        /// </summary>
        internal void ScrollTimelineHorizontal(double positionX)
        {
            ScrollViewer trackScrollViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            ScrollViewer balooinwScrollViewer = timeline.FindName("TimeBarContainer") as ScrollViewer;
            if (trackScrollViewer == null || balooinwScrollViewer == null)
            {
                return;
            }

            //controll the postion to make the CursorTimeMarker in the view
            if (!(positionX >= trackScrollViewer.HorizontalOffset &&
                positionX <= (trackScrollViewer.HorizontalOffset + trackScrollViewer.ViewportWidth)))
            {
                //positionX out of left bound of viewport
                if (positionX < trackScrollViewer.HorizontalOffset)
                {
                    // Off the left edge the position becomes the new left edge. Example: offset
                    // 2000 and position 1500 give offset 1500.
                    trackScrollViewer.ScrollToHorizontalOffset(positionX);
                    balooinwScrollViewer.ScrollToHorizontalOffset(positionX);
                }
                //positionX out of right bound of viewport
                else
                {
                    // Off the right edge the position becomes the new right edge. Example: offset
                    // 2000, viewport 800 and position 3000 give offset 2200.
                    double tempscrollposition = positionX - trackScrollViewer.ViewportWidth;
                    trackScrollViewer.ScrollToHorizontalOffset(tempscrollposition);
                    balooinwScrollViewer.ScrollToHorizontalOffset(tempscrollposition);
                }
            }
        }


        /// <summary>
        /// Vertical counterpart for the content viewer alone, the header following through
        /// ScrollChanged: a position above the view becomes the top edge and one below it becomes
        /// the bottom edge.
        /// </summary>
        internal void ScrollTimelineVertical(double positionY)
        {
            ScrollViewer trackScrollViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            if (trackScrollViewer == null)
            {
                return;
            }

            if (!(positionY >= trackScrollViewer.VerticalOffset &&
                positionY <= (trackScrollViewer.VerticalOffset + trackScrollViewer.ViewportHeight)))
            {
                //out of top
                if (positionY < trackScrollViewer.VerticalOffset)
                {
                    trackScrollViewer.ScrollToVerticalOffset(positionY);
                }
                else
                {
                    double tempscrollposition = positionY - trackScrollViewer.ViewportHeight;
                    trackScrollViewer.ScrollToVerticalOffset(tempscrollposition);
                }
            }
        }

        #endregion

        /// <summary>
        /// Scrolls the content viewer down by one line step; the header follows through
        /// ScrollChanged.
        /// </summary>
        internal void ScrollTimelineVerticalDown()
        {
            ScrollViewer trackScrollViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            if (trackScrollViewer == null)
            {
                return;
            }
            trackScrollViewer.LineDown();
        }

        /// <summary>
        /// Scrolls the content viewer up by one line step; the header follows through
        /// ScrollChanged.
        /// </summary>
        internal void ScrollTimelineVerticalUp()
        {
            ScrollViewer trackScrollViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            if (trackScrollViewer == null)
            {
                return;
            }
            trackScrollViewer.LineUp();
        }

        /// <summary>
        /// Re-centres on the current time only when the cursor has left the viewport, so a visible
        /// cursor stays where it is.
        /// </summary>
        internal void ScrollKeepTimeCursorVisible()
        {
            if (timeline == null)
            {
                return;
            }

            ScrollViewer trackScrollViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            double cursorPositionX = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.CurrentTime);
            double tempMin = trackScrollViewer.ContentHorizontalOffset;
            double tempMax = tempMin + trackScrollViewer.ViewportWidth;

            if (cursorPositionX < tempMin || cursorPositionX > tempMax)
            {
                ScrollKeepHorizontalMiddle();
            }
        }

        /// <summary>
        /// Follows the playhead during playback with a margin of 10% of the viewport on each side.
        /// Example: offset 5000 and viewport 1000 give a margin of 100 and an allowed band of 5100
        /// to 5900.
        /// </summary>
        internal void ScrollTimelineWhenPlaying()
        {
            if (timeline == null)
            {
                return;
            }

            ScrollViewer trackScrollViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            double cursorPositionX = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.CurrentTime);
            double offsetX = 0.1 * trackScrollViewer.ViewportWidth;
            double tempMin = trackScrollViewer.ContentHorizontalOffset + offsetX;
            double tempMax = trackScrollViewer.ContentHorizontalOffset + trackScrollViewer.ViewportWidth - offsetX;

            if (cursorPositionX < tempMin || cursorPositionX > tempMax)
            {
                // Moving forward (preCurrentTime not after CurrentTime) puts the cursor one margin
                // from the left edge, e.g. cursor 5950 gives offset 5850; moving backward puts it
                // one margin from the right edge, e.g. cursor 5050 gives 5050 + 100 - 1000 = 4150.
                if (timelineVM.preCurrentTime <= timelineVM.CurrentTime)
                {
                    trackScrollViewer.ScrollToHorizontalOffset((int)(cursorPositionX - offsetX));
                }
                else
                {
                    trackScrollViewer.ScrollToHorizontalOffset((int)(cursorPositionX + offsetX - trackScrollViewer.ViewportWidth));
                }
            }
        }

        /// <summary>
        /// Full pixel width of the track content, used as the upper clamp for the time cursor.
        /// </summary>
        internal double GetTimelineContentWidth()
        {
            return ((FrameworkElement)timeline.FindName("Timeline_ContentTracks")).ActualWidth;
        }

        /// <summary>
        /// Both viewport getters return 0 when the content viewer is not found.
        /// </summary>
        internal double GetTimelineViewportStart()
        {
            ScrollViewer trackViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;

            return trackViewer != null ? trackViewer.ContentHorizontalOffset : 0;
        }

        internal double GetTimelineViewportWidth()
        {
            ScrollViewer trackViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;

            return trackViewer != null ? trackViewer.ViewportWidth : 0;
        }

        /// <summary>
        /// Shows the prohibition cursor on the window's root element and restarts the half-second
        /// timer; stopping before starting resets the countdown, so repeated calls keep the cursor
        /// until 0.5 s after the last one.
        /// </summary>
        internal void ForceForbiddenCursor()
        {
            if (timeline != null)
            {
                var element = (PresentationSource.FromVisual(timeline) as System.Windows.Interop.HwndSource).RootVisual as FrameworkElement;
                if (element != null)
                {
                    element.ForceCursor = true;
                    element.Cursor = CursorHelper.Prohibition;
                }

                if (_cursorTimer.IsEnabled)
                {
                    _cursorTimer.Stop();
                }
                _cursorTimer.Start();
            }
        }
        #endregion

        #region select internal
        /// <summary>
        /// Clears the selection, then selects what the zero-size starting rectangle touches.
        /// </summary>
        private void BeginRectSelect()
        {
            timelineVM.ClearAllSelectors();
            UpdateRectSelect();
        }

        /// <summary>
        /// Removes the adorner, ends the selecting state and unhooks the capture-lost handler; a
        /// null element leaves all three as they are.
        /// </summary>
        private void FinishRectSelect(UIElement timelineTracks)
        {
            if (timelineTracks != null)
            {
                AdornerLayer.GetAdornerLayer(timelineTracks).Remove(_rectSelectAdorner);
                _isSelecting = false;
                timelineTracks.IsMouseCapturedChanged -= new DependencyPropertyChangedEventHandler(timelineTracks_IsMouseCapturedChanged);
            }
        }

        /// <summary>
        /// Recomputes the selection from the rubber band: tracks whose on-screen bounds overlap the
        /// rectangle are picked, their items are filtered by horizontal pixel range, locked items
        /// are dropped and linked partners added, and the result replaces the selection.
        /// </summary>
        private void UpdateRectSelect()
        {
            Rect selectRect = new Rect(_rectSelectAdorner.StartPoint, _rectSelectAdorner.EndPoint);

            TreeView tracks = timeline.FindName("Timeline_ContentTracks") as TreeView;

            List<TrackViewModel> trackViewModels = new List<TrackViewModel>();

            // Each track's bounds are translated into the tracks control's coordinates, the same
            // element the rectangle's points are measured in, so the two can be compared directly.
            foreach(TrackViewModel trackVM in tracks.Items)
            {
                if (trackVM.View != null)
                {
                    FrameworkElement element = trackVM.View;
                    Rect region = new Rect(element.TranslatePoint(new Point(0, 0), tracks), new Size(element.ActualWidth, element.ActualHeight));
                    if (IsRectOverlay(selectRect, region))
                    {
                        trackViewModels.Add(trackVM);
                    }
                }

                // The partner track of a video or audio track is tested as well, since it may not
                // be among the tree's own items.
                TrackViewModel linkedTrackVM = null;
                VideoTrackViewModel vTrackVM = trackVM as VideoTrackViewModel;
                if (vTrackVM != null)
                {
                    linkedTrackVM = vTrackVM.RelativeTrack;
                }
                else
                {
                    AudioTrackViewModel aTrackVM = trackVM as AudioTrackViewModel;
                    if (aTrackVM != null)
                    {
                        linkedTrackVM = aTrackVM.RelativeTrack;
                    }
                }

                if (linkedTrackVM != null && linkedTrackVM.View != null)
                    {
                        FrameworkElement element = linkedTrackVM.View;
                        Rect region = new Rect(element.TranslatePoint(new Point(0, 0), tracks), new Size(element.ActualWidth, element.ActualHeight));
                        if (IsRectOverlay(selectRect, region))
                        {
                            trackViewModels.Add(linkedTrackVM);
                        }
                    }
            }

            // Keeps items whose pixel span touches the rectangle's horizontal range, edges
            // inclusive. Example: a rectangle from 100 to 200 px keeps an item spanning 200 to 300
            // px.
            List<VisualItemViewModel> items = trackViewModels.SelectMany(trackVM => trackVM.Children,
                (trackVM, item) => new { trackVM, item }).Select(a => a.item).OfType<VisualItemViewModel>().
                Where(itemVM => TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, itemVM.StartTime) <= selectRect.Right &&
                                TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, itemVM.StartTime + itemVM.Duration) >= selectRect.Left).ToList<VisualItemViewModel>();

            // Walks backwards so removals do not shift entries not yet visited; linked items
            // appended at the end lie past the index already passed and are not examined again,
            // which needs no check since only unlocked ones are appended.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                VisualItemViewModel item = items[i];

                if (item.IsLocked)
                {
                    items.Remove(item);
                }
                else
                {
                    SourceItemViewModel sourceItem = item as SourceItemViewModel;
                    if (sourceItem != null)
                    {
                        VisualItemViewModel linkedItem = sourceItem.LinkedItem;
                        if (linkedItem != null)
                        {
                            // A partner is added once and only when unlocked, so catching one half
                            // of a linked pair selects both halves.
                            if (!items.Contains(linkedItem) && !linkedItem.IsLocked)
                            {
                                items.Add(linkedItem);
                            }
                        }
                    }
                }
            }

            timelineVM.SetSelectors(items);
        }

        /// <summary>
        /// Inclusive overlap test: rectangles that only touch at an edge count as overlapping, e.g.
        /// one ending at x 100 and another starting at x 100.
        /// </summary>
        private static bool IsRectOverlay(Rect rect1, Rect rect2)
        {
            return !(rect1.Right < rect2.Left || rect1.Left > rect2.Right || rect1.Bottom < rect2.Top || rect1.Top > rect2.Bottom);
        }

        #endregion
        /// <summary>
        /// One-shot: stops itself on the first tick and lifts the forced cursor from the window's
        /// root element.
        /// </summary>
        private void _cursorTimer_Tick(object sender, EventArgs e)
        {
            _cursorTimer.Stop();
            if (this.timeline != null)
            {
                var element = (PresentationSource.FromVisual(timeline) as System.Windows.Interop.HwndSource).RootVisual as FrameworkElement;
                if (element != null)
                {
                    element.ForceCursor = false;
                    element.Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Reacts to a new tool: an unfinished rubber-band selection is closed and its capture
        /// released, cut previews are cleared when the new tool is not Blade, then the view model's
        /// tool is set and MovieEditToolChangedEvent is published with the old and new values cast
        /// to EditToolType.
        /// </summary>
        private void OnSelectedToolChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ToolGroupBox toolGroupBox = sender as ToolGroupBox;
            if (toolGroupBox != null)
            {
                if (_isSelecting)
                {
                    UIElement timelineTracks = timeline.FindName("Timeline_ContentTracks") as UIElement;
                    if (timelineTracks != null)
                    {
                        FinishRectSelect(timelineTracks);
                        if (timelineTracks.IsMouseCaptured)
                        {
                            timelineTracks.ReleaseMouseCapture();
                        }
                    }
                }

                if (toolGroupBox.SelectedTool != ToolButtonValue.Blade)
                {
                    foreach (VisualItemViewModel item in timelineVM.GetAllItems())
                    {
                        if (item.ItemEventHelper != null && item.ItemEventHelper.IsCutting)
                        {
                            item.ItemEventHelper.ClearCutUI();
                        }
                    }
                }

                timelineVM.SelectedTool = toolGroupBox.SelectedTool;

                EditingSolution.GetEvent<MovieEditToolChangedEvent>().Publish(
                    new MovieEditToolChangedEventArgs((EditToolType)e.OldValue, (EditToolType)e.NewValue));
            }
        }

        #region last clicked item
        /// <summary>
        /// A null item is ignored, so the previous anchor stays.
        /// </summary>
        internal void UpdateLastClickedItem(VisualItemViewModel item)
        {
            if (item != null)
            {
                _lastClickedItem.Target = item;
            }
        }

        /// <summary>
        /// True only when the anchor is still alive and belongs to this timeline's view model, so
        /// an anchor clicked in another timeline does not count.
        /// </summary>
        internal bool HasLastClickedItem()
        {
            if (_lastClickedItem == null || _lastClickedItem.Target == null || !_lastClickedItem.IsAlive)
            {
                return false;
            }

            var target = _lastClickedItem.Target as VisualItemViewModel;

            if (target.FindParent<TimelineViewModel>() == timelineVM)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region shift select
        /// <summary>
        /// Returns the RelativeTrack of a video or audio track view model, or null for any other
        /// track type.
        /// </summary>
        private static TrackViewModel GetLinkedTrack(TrackViewModel trackVM)
        {
            TrackViewModel linkedTrackVM = null;
            VideoTrackViewModel vTrackVM = trackVM as VideoTrackViewModel;
            if (vTrackVM != null)
            {
                linkedTrackVM = vTrackVM.RelativeTrack;
            }
            else
            {
                AudioTrackViewModel aTrackVM = trackVM as AudioTrackViewModel;
                if (aTrackVM != null)
                {
                    linkedTrackVM = aTrackVM.RelativeTrack;
                }
            }

            return linkedTrackVM;
        }

        /// <summary>
        /// Selects the items between the anchor and the clicked item: the track range runs from the
        /// upper to the lower of their tracks, partner tracks included, and the time range from the
        /// earlier start to the later end.
        /// </summary>
        internal void ShiftSelect(VisualItemViewModel vItem, bool clearOthers)
        {
            if (_lastClickedItem == null || vItem == null)
            {
                return;
            }

            if (_lastClickedItem.Target == null || !_lastClickedItem.IsAlive)
            {
                return;
            }

            VisualItemViewModel topItem = _lastClickedItem.Target as VisualItemViewModel;
            VisualItemViewModel bottomItem = vItem;

            TrackViewModel topTrack = topItem.ParentTrack;
            TrackViewModel bottomTrack = bottomItem.ParentTrack;

            //get the indexes of tracks
            int topIndex = timelineVM.Children.IndexOf(topTrack);
            // A track that is not a direct child of the timeline is located through its partner
            // track's index; if neither is found the method returns below without selecting.
            if (topIndex < 0)
            {
                topIndex = timelineVM.Children.IndexOf(GetLinkedTrack(topTrack));
            }

            int bottomIndex = timelineVM.Children.IndexOf(bottomTrack);
            if (bottomIndex < 0)
            {
                bottomIndex = timelineVM.Children.IndexOf(GetLinkedTrack(bottomTrack));
            }

            //even it can reach this method without linked track index, but if so, it should return
            if (topIndex < 0 || bottomIndex < 0)
            {
                return;
            }

            //currently only support top--->bottom selection
            if (topIndex > bottomIndex)
            {
                //swap
                TrackViewModel tempTrack = topTrack;
                topTrack = bottomTrack;
                bottomTrack = tempTrack;

                int tempIndex = topIndex;
                topIndex = bottomIndex;
                bottomIndex = tempIndex;
            }

            // Collects the tracks strictly between the two ends, each followed by its partner
            // track.
            List<TrackViewModel> containTracks = new List<TrackViewModel>();
            foreach (var item in timelineVM.Children)
            {
                TrackViewModel trackVM = item as TrackViewModel;
                if (trackVM != null)
                {
                    int trackIndex = timelineVM.Children.IndexOf(trackVM);
                    if (trackIndex > topIndex && trackIndex < bottomIndex)
                    {
                        containTracks.Add(trackVM);

                        TrackViewModel linkedTrackVM = GetLinkedTrack(trackVM);
                        if (linkedTrackVM != null)
                        {
                            containTracks.Add(linkedTrackVM);
                        }
                    }
                }
            }

            //check top  track and push it to the first item
            if (topTrack is VideoTrackViewModel && bottomIndex > topIndex)
            {
                // A video top track gets its partner inserted at the front first, so after the
                // next Insert the order is top track then partner; this happens only when the
                // range spans more than one row.
                TrackViewModel linkedTrackVM = GetLinkedTrack(topTrack);
                if (linkedTrackVM != null)
                {
                    containTracks.Insert(0, linkedTrackVM);
                }
            }
            containTracks.Insert(0, topTrack);

            //check bottom track and push it to the last item
            containTracks.Add(bottomTrack);
            // Symmetrically, an audio bottom track is followed by its partner when the range spans
            // more than one row.
            if (bottomTrack is AudioTrackViewModel && topIndex < bottomIndex)
            {
                TrackViewModel linkedTrackVM = GetLinkedTrack(bottomTrack);
                if (linkedTrackVM != null)
                {
                    containTracks.Add(linkedTrackVM);
                }
            }

            // Example: an anchor at 2000 to 5000 and a clicked item at 8000 to 10000 give left
            // 2000 and right 10000.
            long left = Math.Min(topItem.StartTime, bottomItem.StartTime);
            long right = Math.Max(topItem.StartTime + topItem.Duration,
                bottomItem.StartTime + bottomItem.Duration);

            // Half-open overlap test: an item starting exactly at right, or ending exactly at
            // left, is left out.
            List<VisualItemViewModel> items = containTracks.SelectMany(trackVM => trackVM.Children,
                (trackVM, item) => new { trackVM, item }).Select(a => a.item).OfType<VisualItemViewModel>().
                Where(itemVM => itemVM.StartTime< right && itemVM.StartTime+itemVM.Duration> left).ToList<VisualItemViewModel>();

            // With clearOthers the selection is first replaced by the range; AddSelectors then
            // runs in either case.
            if (clearOthers)
            {
                timelineVM.SetSelectors(items);
            }
            timelineVM.AddSelectors(items);
        }
        #endregion

        #region draw wave from
        /// <summary>
        /// Requests waveforms for audio items that still need drawing: each drawer's info is
        /// refreshed, one request per drawer is built from its source, stream and fixed range, and
        /// the producer gets a task only when at least one request exists.
        /// </summary>
        internal void DrawWaveform()
        {
            if (waveformProducer == null)
            {
                waveformProducer = new WaveformProducer();
                waveformProducer.WaveformProduceStateChanged += new EventHandler<WaveformProducerEventArgs>(waveformProducer_WaveformProduceStateChanged);
            }

            List<WaveformRequestUnit> requsetLst = new List<WaveformRequestUnit>();
            IList<WaveformDrawer> providerList = GetShouldDrawProvider(true);
            if (providerList != null)
            {
                foreach (WaveformDrawer provider in providerList)
                {
                    WaveformRequestUnit requsetUnit = new WaveformRequestUnit(
                      provider.ID
                    , provider.SourcePath
                    , provider.AudioStreamId
                    , provider.FixedStartTime
                    , provider.FixedDuration
                    , (int)provider.GetWavePointCount()
                    , provider.MediaSetDuration);

                    requsetLst.Add(requsetUnit);
                }
            }

            if (requsetLst.Count > 0)
            {
                waveformProducer.AssignNewTask(requsetLst);
            }
        }

        /// <summary>
        /// On a finished task the drawers are gathered again without refreshing their info and the
        /// result goes to the drawer whose ID matches the request ID; drawers that no longer need
        /// drawing are not in the list, so their result is dropped.
        /// </summary>
        private void waveformProducer_WaveformProduceStateChanged(object sender, WaveformProducerEventArgs e)
        {
            if (e.WaveformProducerEvent == WaveformProducerEvent.TaskFinishedEvent)
            {
                IList<WaveformDrawer> providerList = GetShouldDrawProvider(false);
                WaveformResult rltUnit = e.UserData as WaveformResult;
                if (rltUnit != null && providerList != null)
                {
                    foreach (WaveformDrawer provider in providerList)
                    {
                        if (provider.ID == rltUnit.WaveformRequestUnit.ID)
                        {
                            provider.DrawProcess(rltUnit);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects drawers of visible-waveform audio items across all tracks, keeping those with a
        /// positive fixed duration whose region is not yet drawn; updatInfo refreshes each drawer
        /// before those checks read it.
        /// </summary>
        private IList<WaveformDrawer> GetShouldDrawProvider(bool updatInfo)
        {
            List<TrackViewModel> trackList = timelineVM.GetAllTracks();

            List<WaveformDrawer> resList = new List<WaveformDrawer>();
            foreach (TrackViewModel track in trackList)
            {
                foreach (TreeViewItemViewModel item in track.Children)
                {
                    if (item is AudioItemViewModel && ((AudioItemViewModel)item).IsWaveFormVisible)
                    {
                        WaveformDrawer provider = ((AudioItemViewModel)item).GetWaveformDrawer();
                        if (provider != null)
                        {
                            if (updatInfo)
                            {
                                provider.UpdateInfo();
                            }

                            if (provider.FixedDuration > 0 && !provider.IsShouldDrawRegionDrawed)
                            {
                                resList.Add(provider);
                            }
                        }
                    }
                }
            }

            return resList;
        }

        #endregion

        #region focus
        internal void FocusTimeline()
        {
            if (timeline != null)
            {
                Keyboard.Focus(timeline);
            }
        }
        
        /// <summary>
        /// Public entry to ClearDragResources, which resets the cached payloads, target, mode and
        /// offset and hides the drag adorners.
        /// </summary>
        internal void ClearDragAdorners()
        {
            ClearDragResources();
        }

        /// <summary>
        /// Hides drag feedback: magnet adorners when magnet mode is on, dragging adorners on all
        /// tracks, and the effect track's insert line. Children[0] is treated as the effect track
        /// here, as in OnDragOver.
        /// </summary>
        private void ClearSectedAdorners()
        {
            List<TrackViewModel> allTracks = timelineVM.GetAllTracks();
            if (timelineVM.IsMagnetSelected)
            {
                timelineVM.MagnetHelper.ClearMagnetAdorners();
            }

            foreach (TrackViewModel track in allTracks)
            {
                track.IsDraggingAdornerVisiable = false;
            }

            if (timelineVM.Children.Count > 0)
            {
                ((EffectTrackViewModel)timelineVM.Children[0]).ShouldShowInsertline = false;
            }
        }

        /// <summary>
        /// Updates the drag target and mode for a drag event and returns false when nothing changed
        /// since the last event, letting callers skip redundant adorner work; it also returns false
        /// when no track lies under the pointer. Whenever a track is found, _operateMode,
        /// _adjustOffset and _targetTrack are updated as a side effect.
        /// </summary>
        private bool IsReasonableEvent(DragEventArgs e)
        {
            Point position = e.GetPosition(trackContentViewer);
            bool isReasonable = true;
            TrackViewModel mouseOverTrack = null;

            // The first track reporting itself under the pointer's Y position wins.
            foreach (TrackViewModel track in timelineVM.Children)
            {
                mouseOverTrack = track.GetMouseOverTrack(position.Y);
                if (mouseOverTrack != null)
                {
                    break;
                }
            }

            if (mouseOverTrack == null)
            {
                return false;
            }

            bool isSameMode = true;
            // Modifier priority: Shift gives ShiftAndInsert, then Alt gives ReplaceAt, then Ctrl
            // gives ShiftAndReplace except while moving items, and otherwise InsertAt. Each branch
            // records whether the mode stayed the same.
            if ((e.KeyStates & DragDropKeyStates.ShiftKey) != 0)
            {
                isSameMode = _operateMode == TrackOperateMode.ShiftAndInsert;
                _operateMode = TrackOperateMode.ShiftAndInsert;
            }
            else if ((e.KeyStates & DragDropKeyStates.AltKey) != 0)
            {
                isSameMode = _operateMode == TrackOperateMode.ReplaceAt;
                _operateMode = TrackOperateMode.ReplaceAt;
            }
            else if ((e.KeyStates & DragDropKeyStates.ControlKey) != 0 && _dragStatus != DragStatus.MoveItem)
            {
                isSameMode = _operateMode == TrackOperateMode.ShiftAndReplace;
                _operateMode = TrackOperateMode.ShiftAndReplace;
            }
            else
            {
                isSameMode = _operateMode == TrackOperateMode.InsertAt;
                _operateMode = TrackOperateMode.InsertAt;
            }

            // The track's dragging offset is rounded through GetRoundUIWidthFromUIWidth, so
            // pointer moves that round to the same width compare equal below.
            double draggingOffset = mouseOverTrack.GetDraggingTime(e);
            draggingOffset = TimeLineConstant.GetRoundUIWidthFromUIWidth(timelineVM.Zoom, draggingOffset);

            // On the same track at the same offset the result is whether the mode stayed the same.
            // Example: two events with Shift held at offset 240 on one track return true and then
            // false.
            if (_targetTrack == mouseOverTrack)
            {
                if (_adjustOffset == draggingOffset)
                {
                    isReasonable = isSameMode;
                }
            }
            else
            {
                // Moving to another track clears magnet adorners and the dragging adorners of all
                // tracks so the old track's preview disappears.
                List<TrackViewModel> allTracks = timelineVM.GetAllTracks();
                timelineVM.MagnetHelper.ClearMagnetAdorners();
                foreach (TrackViewModel track in allTracks)
                {
                    track.IsDraggingAdornerVisiable = false;
                }
            }

            _adjustOffset = draggingOffset;
            _targetTrack = mouseOverTrack;
            return isReasonable;
        }

        /// <summary>
        /// Narrows _dragStatus to NotAllow when the pending move or add cannot target the current
        /// track; a status other than MoveItem or AddItem is left as it is, and a missing target
        /// track gives NotAllow.
        /// </summary>
        private void UpdateAllowDragStatus(DragEventArgs e)
        {
            if (_targetTrack == null)
            {
                _dragStatus = Common.DragStatus.NotAllow;
                return;
            }

            bool isAvalible = false;
            if (_dragStatus == Common.DragStatus.MoveItem)
            {
                if (_moveItem == null)
                {
                    // Payloads are read from the data object once per drag and cached until
                    // ClearDragResources.
                    _moveItem = e.Data.GetData(typeof(MoveItem)) as MoveItem;
                }

                if (_moveItem != null)
                {
                    // A positive offset moves the selection toward higher track indexes.
                    _trackOffset = _targetTrack.GetTrackIndex() - _moveItem.StartTrackIndex;

                    // Timeline items may be located in any track,
                    // but background video cannot be offset above the main video track.
                    if (_trackOffset > 0)
                    {
                        if (_moveItem.SelectItems.Any(item => item.GroupType == ItemGroupType.BackgroundGroup))
                        {
                            int mtID = timelineVM.DataModel.ReadOnlyTracks.IndexOf(timelineVM.DataModel.MainVideoTrack);
                            // Example: the main video track at index 4 and a selection whose
                            // bottom track is 2 allow offsets up to 2.
                            if (_trackOffset <= (mtID - _moveItem.BottomTrackIndex))
                            {
                                isAvalible = true;
                            }
                        }
                        else if (_moveItem.BottomTrackIndex + _trackOffset < _targetTrack.Timeline.Children.Count)
                        {
                            isAvalible = false;
                            // Within the track count, one selected item whose affected track
                            // accepts its asset type is enough to allow the move.
                            foreach (var item in _moveItem.SelectItems)
                            {
                                TrackViewModel affectTrack = item.GetAffectedTrack(_trackOffset);
                                if (affectTrack != null && affectTrack.IsSupportDragItem(item.AssetType, _dragStatus))
                                {
                                    isAvalible = true;
                                    break;
                                }
                            }
                        }
                    }
                    else if (_moveItem.BottomTrackIndex + _trackOffset >= 0)
                    {
                        // For a zero or negative offset the move is allowed while the bottom track
                        // stays at index 0 or above: bottom 3 with offset -2 gives 1 and is
                        // allowed, offset -4 gives -1 and is refused.
                        isAvalible = true;
                    }
                }

                _dragStatus = isAvalible ? DragStatus.MoveItem : DragStatus.NotAllow;
            }
            else if (_dragStatus == DragStatus.AddItem)
            {
                if (_addItems == null)
                {
                    _addItems = TimelineHelper.GetDraggingItemFromDataObject(e.Data);
                }

                // Recomputed on each call from the current items and target.
                _hasAddtionalAudioStream = false;
                if (_addItems != null && _addItems.Count > 0)
                {
                    // Fast/slow motion and stabilize effects cannot be dropped onto the effect track.
                    if (_targetTrack is EffectTrackViewModel)
                    {
                        if (EffectGuids.IsFastSlowMotion(_addItems[0].EffectGuid)
                            || EffectGuids.IsStablizeVideo(_addItems[0].EffectGuid))
                        {
                            _dragStatus = DragStatus.NotAllow;
                            return;
                        }
                    }

                    // Only the first dragged item's type decides acceptance. Dropping audio on a
                    // video track retargets the drag to that track's audio track, and an item with
                    // inner audio marks that an extra audio stream will be added.
                    if (_targetTrack.IsSupportDragItem(_addItems[0].Type, _dragStatus))
                    {
                        isAvalible = true;
                        if (_targetTrack.Type == TrackType.Video && _addItems[0].Type == AssetType.Audio)
                        {
                            _targetTrack = ((VideoTrackViewModel)_targetTrack).AudioTrack;
                        }

                        foreach (DraggingItem item in _addItems)
                        {
                            if (item.HasInnerAudio)
                            {
                                _hasAddtionalAudioStream = true;
                                break;
                            }
                        }
                    }
                    else if (_targetTrack.Type == TrackType.Effect || (_targetTrack.Type == TrackType.Video && ((VideoTrackViewModel)_targetTrack).AudioTrack.IsVisible))
                    {
                        // A track that does not accept the type still takes a video drag when it
                        // is the effect track or a video track with a visible audio track, and at
                        // least one dragged item has inner audio.
                        if (_addItems[0].Type == AssetType.Video)
                        {
                            foreach (DraggingItem item in _addItems)
                            {
                                if (item.HasInnerAudio)
                                {
                                    isAvalible = true;
                                    _hasAddtionalAudioStream = true;
                                    break;
                                }
                            }
                        }
                    }

                }

                _dragStatus = isAvalible ? DragStatus.AddItem : DragStatus.NotAllow;
            }
        }
        #endregion
        #region Clear
        /// <summary>
        /// Returns the cached payloads, target, mode and offset to their start values and hides the
        /// insert line and adorners; with _targetTrack null and the mode back to InsertAt, the next
        /// IsReasonableEvent counts as a change.
        /// </summary>
        private void ClearDragResources()
        {
            _moveItem = null;
            _addItems = null;
            _dropData = null;
            _hasAddtionalAudioStream = false;
            timelineVM.IsInsertLineVisible = false;
            ClearSectedAdorners();
            _targetTrack = null;
            _operateMode = TrackOperateMode.InsertAt;
            _adjustOffset = 0;
        }
        #endregion

        #region Duration check
        /// <summary>
        /// Video-side length used for replacement checks: only TV, video, 3D video and movie items
        /// count, others give 0. A zoomed item's length is divided by its ZoomRatio, e.g. 10000 at
        /// ratio 2 gives 5000.
        /// </summary>
        private static long GetAssertVideoDuration(VisualItem item)
        {
            long itemDuration = 0L;
            if (item.AssetType == AssetType.TV || item.AssetType == AssetType.Video
               || item.AssetType == AssetType.Video3D || item.AssetType == AssetType.Movie)
            {
                itemDuration = item.Duration;
                if (item.IsZoomed)
                {
                    itemDuration = (long)(itemDuration * 1.0 / item.ZoomRatio);
                }
            }
            return itemDuration;
        }

        /// <summary>
        /// Audio-side length: audio and music items give their own duration, video-like items the
        /// duration of their linked item, and a null item, an unlinked video or any other type
        /// gives 0.
        /// </summary>
        private static long GetAssertAudioDuration(VisualItem item)
        {
            long itemDuration = 0L;

            if (item == null)
            {
                return itemDuration;
            }

            if (item.AssetType == AssetType.Audio || item.AssetType == AssetType.Music)
            {
                itemDuration = item.Duration;
            }
            else if (item.AssetType == AssetType.TV || item.AssetType == AssetType.Video
                || item.AssetType == AssetType.Video3D || item.AssetType == AssetType.Movie)
            {
                SourceItem tempItem = item as SourceItem;
                if (tempItem.LinkedItem != null)
                {
                    itemDuration = tempItem.LinkedItem.Duration;
                }
            }

            return itemDuration;
        }

        /// <summary>
        /// A replacement is accepted only when neither the new video nor the new audio length is
        /// shorter than the old one and at least one new length is positive; otherwise the warning
        /// dialog is shown and false returned. Example: old 8000 video with 8000 audio, new 10000
        /// video with no linked audio gives audio 0 &lt; 8000, so it is refused.
        /// </summary>
        public static bool CheckDurationCanReplace(VisualItem oldItem, VisualItem newItem, VisualItem newAudioItem = null)
        {
            long newItemDuration = GetAssertVideoDuration(newItem);
            // A separately created replacement audio item, when given, stands in for the new
            // item's own linked audio.
            long newItemAudioDuration = newAudioItem != null ? GetAssertAudioDuration(newAudioItem) : GetAssertAudioDuration(newItem);
            long oldItemDuration = GetAssertVideoDuration(oldItem);
            long oldItemAudioDuration = GetAssertAudioDuration(oldItem);

            if ((newItemDuration < oldItemDuration) || (newItemAudioDuration < oldItemAudioDuration))
            {
                ShowReplaceWarningDialog();
                return false;
            }
            else if ((newItemDuration > 0) || (newItemAudioDuration > 0))
            {
                return true;
            }
            else
            {
                ShowReplaceWarningDialog();
                return false;
            }
        }

        /// <summary>
        /// Shows the modal shorter-clip warning with wrapped text and a Close button.
        /// </summary>
        private static void ShowReplaceWarningDialog()
        {
            StackPanel panel = new StackPanel();
            TextBlock tbox = new TextBlock();
            tbox.Text = Strings.ShorterWarningReplace;
            tbox.TextWrapping = TextWrapping.Wrap;
            tbox.FontSize = 15.0;
            panel.Children.Add(tbox);

            MessageBox.Show(panel, "Ellemex Video", MessageBoxButtons.Close, MessageBoxImage.Warning);
        }
        #endregion
        #region inteface
        /// <summary>
        /// Keeps the hover marker at the pointer during a drag. Left of the viewer it is pinned at
        /// 0 and shown only when the view is at its start; right of the viewer it is pinned at the
        /// right edge and shown only when the view is scrolled to its end; inside it follows the
        /// pointer.
        /// </summary>
        private void DraggingOverMoveCursorMarker()
        {
            FrameworkElement cursorMarker = timeline.FindName("CursorMarker") as FrameworkElement;
            ScrollViewer trackContentViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            if (cursorMarker == null || trackContentViewer == null)
            {
                return;
            }

            double mouseX = MouseUtilities.GetMousePosition(trackContentViewer).X;
            double offsetX = trackContentViewer.HorizontalOffset;

            if (mouseX < 0)
            {
                cursorMarker.Margin = new Thickness(0, 0, 0, 0);
                if (offsetX <= 0)
                {
                    cursorMarker.Visibility = Visibility.Visible;
                }
                else
                {
                    cursorMarker.Visibility = Visibility.Hidden;
                }
            }
            else if (mouseX > trackContentViewer.ActualWidth)
            {
                // Example: a viewer 900 px wide and a 2 px marker pin it at 898.
                cursorMarker.Margin = new Thickness(trackContentViewer.ActualWidth - cursorMarker.ActualWidth, 0, 0, 0);

                if (offsetX >= trackContentViewer.ScrollableWidth)
                {
                    cursorMarker.Visibility = Visibility.Visible;
                }
                else
                {
                    cursorMarker.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                cursorMarker.Margin = new Thickness(mouseX, 0, 0, 0);
                cursorMarker.Visibility = Visibility.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Hooks the handlers onto named parts of the given template root and sets up the zoom
        /// limits before returning; the content viewer and its vertical scroll bar are expected to
        /// exist, since their widths are read directly.
        /// </summary>
        public void AttachUIEvent(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }

            UIElement cursorTime = element.FindName("TimeCursor") as UIElement;
            ValueEditor timeDisplayer = (ValueEditor)element.FindName("TimeDisplayer");

            UIElement timelineTracks = element.FindName("Timeline_ContentTracks") as UIElement;
            ScrollViewer timeBalloonWin = element.FindName("TimeBarContainer") as ScrollViewer;

            this.trackContentViewer = element.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;
            FrameworkElement scrollBar = element.FindChildByName("PART_VerticalScrollBar") as FrameworkElement;

            Rectangle cursorMarker = element.FindName("CursorMarker") as Rectangle;
            Grid tickGrid = element.FindName("TimeTickGrid") as Grid;

            ToolGroupBox toolGroupBox = element.FindName("ToolGroupBox") as ToolGroupBox;

            // Captured once here; later zoom calculations reuse this width.
            trackContentViewerVerticalScrollBarWidth = scrollBar.ActualWidth;
            // A ZoomBarValue of -1 is treated as not yet initialised: MinZoom is computed so the
            // scroll-viewer time fits the viewer at ONE_FRAME_WIDTH per unit, then InitZoomRatio
            // sets the zoom from it.
            if (timelineVM.ZoomBarValue == -1)
            {
                //firstly update the ZoomBar.
                double tempZoomratio = (trackContentViewer.ActualWidth - trackContentViewerVerticalScrollBarWidth) /
                    (TimeLineConstant.GetScrollViewerTime(timelineVM.DurationWithInvisilbleItems, FrameRate) * TimeLineConstant.ONE_FRAME_WIDTH);

                timelineVM.MinZoom = Math.Log(tempZoomratio, 2.0);
                timelineVM.InitZoomRatio();
            }

            trackContentViewer.SizeChanged += new SizeChangedEventHandler(trackContentViewer_SizeChanged);

            if (trackContentViewer != null)
            {
                // A new insert-line adorner is made for each attach and starts hidden through the
                // view model flag.
                _insertLine = new DraggingLineAdroner(trackContentViewer);
                timelineVM.IsInsertLineVisible = false;

                // The zoom slider thumb is looked up inside the content viewer's visual tree; its
                // drag start and end tell the view model when the zoom is being slid.
                UIElement thumb = trackContentViewer.FindChildByName("SliderThumb") as UIElement;
                if (thumb != null)
                {
                    ((System.Windows.Controls.Primitives.Thumb)thumb).DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(zoomSliderThumb_DragStarted);
                    ((System.Windows.Controls.Primitives.Thumb)thumb).DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(zoomSliderThumb_DragCompleted);
                }
            }

            // Scroll sync: the content viewer drives the header and the time bar.
            trackContentViewer.ScrollChanged += new ScrollChangedEventHandler(TrackContentViewerScrollChanged);

            if (cursorTime != null)
            {
                cursorTime.MouseMove += new MouseEventHandler(TimeCursorMouseMove);
                cursorTime.MouseLeftButtonDown += new MouseButtonEventHandler(timeCursor_MouseLeftButtonDown);
                cursorTime.MouseLeftButtonUp += new MouseButtonEventHandler(timeCursor_MouseLeftButtonUp);
            }
            // The tracks get two PreviewMouseMove handlers, one moving the hover marker and one
            // growing the rubber band; both run on each move.
            if (timelineTracks != null)
            {
                timelineTracks.PreviewMouseMove += new MouseEventHandler(timelineTracks_PreviewMouseMove);
                timelineTracks.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(timelineTracks_PreviewMouseLeftButtonDown);

                //Selection
                timelineTracks.PreviewMouseMove += new MouseEventHandler(timelineTracks_PreviewMouseMove_Selection);
                timelineTracks.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(timelineTracks_PreviewMouseLeftButtonUp);
                timelineTracks.PreviewMouseWheel += new MouseWheelEventHandler(timelineTracks_PreviewMouseWheel);
            }
            if (timeBalloonWin != null)
            {
                timeBalloonWin.PreviewMouseMove += new MouseEventHandler(timeBarScrollViewer_PreviewMouseMove);
            }
            // Tick-grid handlers are hooked only when the hover marker exists too, since they only
            // change its visibility.
            if (cursorMarker != null && tickGrid != null)
            {
                tickGrid.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TimeTickGridPreviewMouseLeftButtonDown);
                tickGrid.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(TimeTickGridPreviewMouseLeftButtonUp);
                tickGrid.PreviewMouseMove += new MouseEventHandler(TimeTickGridPreviewMouseMove);
            }

            if (timeDisplayer != null)
            {
                timeDisplayer.MouseMove += new MouseEventHandler(TimeDisplayerMouseMove);
                timeDisplayer.ValueDragStarted += new RoutedEventHandler(TimeDisplayerDragStarted);
                timeDisplayer.ValueDragCompleted += new RoutedEventHandler(TimeDisplayerDragCompleted);
                timeDisplayer.ValueTextInput += new RoutedEventHandler(TimeDisplayerTextInput);
                timeDisplayer.ValueEditStart += new RoutedEventHandler(TimeDisplayerValueEditStart);
            }

            if (toolGroupBox != null)
            {
                toolGroupBox.SelectToolChanged += new ToolGroupBox.SelectToolChangedEventHandler(OnSelectedToolChanged);
            }

            // Runs last so MinZoom reflects the widths read during attach.
            this.UpdateZoomBar();
        }

        private void zoomSliderThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            if (timelineVM != null)
            {
                timelineVM.isSlidingZoom = true;
                // Stores in isKeepTimeCursorMiddle whether the time cursor is visible as the
                // slider starts.
                timelineVM.isKeepTimeCursorMiddle = timelineVM.DetectTimeCursorVisible();
            }
        }

        private void zoomSliderThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (timelineVM != null)
            {
                timelineVM.isSlidingZoom = false;
            }
        }

        /// <summary>
        /// Wheel over the tracks: with exactly Control held, no other modifier, it zooms in on a
        /// positive delta and out otherwise; without that it scrolls horizontally by a quarter of
        /// the delta using integer division, so one 120-unit notch moves 30 px.
        /// </summary>
        private void timelineTracks_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer trackScrollViewer = timeline.FindName("Timeline_ContentTrackScrollViewer") as ScrollViewer;

            if (trackScrollViewer != null)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    if (e.Delta > 0)
                    {
                        timelineVM.IncreaseZoom();
                    }
                    else
                    {
                        timelineVM.DecreaseZoom();
                    }
                }
                else
                {
                    trackScrollViewer.ScrollToHorizontalOffset(trackScrollViewer.HorizontalOffset + e.Delta / 4);
                }
            }
        }

        /// <summary>
        /// Mirrors AttachUIEvent and removes the same handlers, which works with new delegate
        /// instances because delegates match by target and method. The content viewer stored at
        /// attach is used rather than looked up again, and the insert-line adorner is detached.
        /// </summary>
        public void DetachUIEvent(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }

            UIElement cursorTime = element.FindName("TimeCursor") as UIElement;
            ValueEditor timeDisplayer = (ValueEditor)element.FindName("TimeDisplayer");

            UIElement timelineTracks = element.FindName("Timeline_ContentTracks") as UIElement;
            ScrollViewer timeBalloonWin = element.FindName("TimeBarContainer") as ScrollViewer;

            Rectangle cursorMarker = element.FindName("CursorMarker") as Rectangle;
            Grid tickGrid = element.FindName("TimeTickGrid") as Grid;
            ToolGroupBox toolGroupBox = element.FindName("ToolGroupBox") as ToolGroupBox;

            if (cursorTime != null)
            {
                cursorTime.MouseMove -= new MouseEventHandler(TimeCursorMouseMove);
                cursorTime.MouseLeftButtonDown -= new MouseButtonEventHandler(timeCursor_MouseLeftButtonDown);
                cursorTime.MouseLeftButtonUp -= new MouseButtonEventHandler(timeCursor_MouseLeftButtonUp);
            }
            if (trackContentViewer != null)
            {
                trackContentViewer.ScrollChanged -= new ScrollChangedEventHandler(TrackContentViewerScrollChanged);
                trackContentViewer.SizeChanged -= new SizeChangedEventHandler(trackContentViewer_SizeChanged);
                UIElement thumb = trackContentViewer.FindChildByName("SliderThumb") as UIElement;
                if (thumb != null)
                {
                    ((System.Windows.Controls.Primitives.Thumb)thumb).DragStarted -= new System.Windows.Controls.Primitives.DragStartedEventHandler(zoomSliderThumb_DragStarted);
                    ((System.Windows.Controls.Primitives.Thumb)thumb).DragCompleted -= new System.Windows.Controls.Primitives.DragCompletedEventHandler(zoomSliderThumb_DragCompleted);
                }
            }
            if (timelineTracks != null)
            {
                timelineTracks.PreviewMouseMove -= new MouseEventHandler(timelineTracks_PreviewMouseMove);
                timelineTracks.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(timelineTracks_PreviewMouseLeftButtonDown);

                //Selection
                timelineTracks.PreviewMouseMove -= new MouseEventHandler(timelineTracks_PreviewMouseMove_Selection);
                timelineTracks.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(timelineTracks_PreviewMouseLeftButtonUp);
                timelineTracks.PreviewMouseWheel -= new MouseWheelEventHandler(timelineTracks_PreviewMouseWheel);
            }
            if (timeBalloonWin != null)
            {
                timeBalloonWin.PreviewMouseMove -= new MouseEventHandler(timeBarScrollViewer_PreviewMouseMove);
            }
            if (cursorMarker != null && tickGrid != null)
            {
                tickGrid.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(TimeTickGridPreviewMouseLeftButtonDown);
                tickGrid.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(TimeTickGridPreviewMouseLeftButtonUp);
                tickGrid.PreviewMouseMove -= new MouseEventHandler(TimeTickGridPreviewMouseMove);
            }
            if (timeDisplayer != null)
            {
                timeDisplayer.MouseMove -= new MouseEventHandler(TimeDisplayerMouseMove);
                timeDisplayer.ValueDragStarted -= new RoutedEventHandler(TimeDisplayerDragStarted);
                timeDisplayer.ValueDragCompleted -= new RoutedEventHandler(TimeDisplayerDragCompleted);
                timeDisplayer.ValueTextInput -= new RoutedEventHandler(TimeDisplayerTextInput);
                timeDisplayer.ValueEditStart -= new RoutedEventHandler(TimeDisplayerValueEditStart);
            }
            if (toolGroupBox != null)
            {
                toolGroupBox.SelectToolChanged -= new ToolGroupBox.SelectToolChangedEventHandler(OnSelectedToolChanged);
            }

            if (this._insertLine != null)
            {
                _insertLine.Detach();
            }
        }



        #region DragDrop
        private DragDropEffects _effects = DragDropEffects.All;
        private IDragDrop _explorerDragDrop;
        /// <summary>
        /// Drag payloads read lazily from the data object and kept until ClearDragResources.
        /// </summary>
        MoveItem _moveItem;
        List<DraggingItem> _addItems;
        /// <summary>
        /// Data object saved at drop time for the progress dialog's deferred add.
        /// </summary>
        IDataObject _dropData;
        /// <summary>
        /// Track under the pointer, set by IsReasonableEvent; UpdateAllowDragStatus may swap it for
        /// a video track's audio track.
        /// </summary>
        TrackViewModel _targetTrack;
        /// <summary>
        /// Final pixel offset of the drag after clamping and magnet snapping; MoveItems and
        /// AddItems turn it back into a time.
        /// </summary>
        double _orginalOffset = 0;

        int _trackOffset = 0; // the distance of the moveItem and the _targetTrack
        double _adjustOffset = 0;/* float point value from 0; and until
                                  * the effect track, and the magnet position;
                                  */
        bool _hasAddtionalAudioStream = false; /* Signify that user is trying to
                                   * add a video from explorer with audio stream */

        TrackOperateMode _operateMode = TrackOperateMode.InsertAt;
        /// <summary>
        /// Current drag kind, set from the data format and narrowed to NotAllow by
        /// UpdateAllowDragStatus.
        /// </summary>
        DragStatus _dragStatus = DragStatus.NotAllow;


        /// <summary>
        /// Created on first use for a drag from Windows Explorer and set back to null on leave and
        /// drop, so each such drag gets a fresh handler.
        /// </summary>
        private IDragDrop ExplorerDragDrop
        {
            get
            {
                if (_explorerDragDrop == null)
                {
                    _explorerDragDrop = DragDropFactory.Create(DragDropFactory.DragDropType.AdvModeExplorer, this.timeline, this.timelineVM);
                }
                return _explorerDragDrop;
            }
            set
            {
                _explorerDragDrop = value;
            }
        }

        /// <summary>
        /// For internal drags only: when the last check refused the drop, the effect is set to Link
        /// and remembered.
        /// </summary>
        public void OnCancelDragLeave(DragEventArgs e)
        {
            if (e.IsFromWindowsExplorer())
                return;

            if (!_isAllowDrop)
            {
                e.Effects = DragDropEffects.Link;
                _effects = e.Effects;
            }
        }
        /*to separate the explorer drag drop from the internal drag drop, for multi-linking*/

        public void OnDragEnter(Object sender, DragEventArgs e)
        {
            // Explorer drags are handed to a separate handler and skip all internal drag state.
            if (e.IsFromWindowsExplorer())
            {
                this.ExplorerDragDrop.OnDragEnter(e);
                return;
            }

            if (e.Data == null)
            {
                return;
            }

            // Only DragAssets and MoveItem payloads are handled; anything else marks the drag
            // invalid so OnDragOver refuses it.
            if (!e.Data.GetDataPresent(typeof(DragAssets)) && !e.Data.GetDataPresent(typeof(MoveItem)))
            {
                _isValidDropObjects = false;
                return;
            }

            _isValidDropObjects = true;
            _isAllowDrop = true;
            // Announces that no item action is in progress.
            EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(ItemAction.None));

            // Hides the source's own drag adorner while over the timeline; OnDragLeave and OnDrop
            // turn it back on.
            if (e.Data.GetDataPresent(typeof(DragAssets)))
            {
                UpdateSourceDragAdorner(e, false);
            }

            // Sets target track, mode and offset; with no track under the pointer the enter is
            // answered with Link.
            if (!IsReasonableEvent(e))
            {
                e.Effects = DragDropEffects.Link;
                return;
            }
            _effects = DragDropEffects.All;
            double tempAdjustOffset = _adjustOffset;
            List<TrackViewModel> tracks = new List<TrackViewModel>();

            if (e.Data.GetDataPresent(typeof(MoveItem)))
            {
                _dragStatus = DragStatus.MoveItem;

                UpdateAllowDragStatus(e);
                if (_dragStatus == DragStatus.MoveItem)
                {
                    // Track offset between the target and the track where the move started.
                    _trackOffset = _targetTrack.GetTrackIndex() - _moveItem.StartTrackIndex;

                    // The offset is raised to at least DefaultLeftOffset, e.g. 30 becomes 120 when
                    // DefaultLeftOffset is 120, before magnet snapping may adjust it.
                    tempAdjustOffset = tempAdjustOffset > _moveItem.DefaultLeftOffset ? tempAdjustOffset : _moveItem.DefaultLeftOffset;
                    if (timelineVM.IsMagnetSelected)
                    {
                        tempAdjustOffset = timelineVM.MagnetHelper.GetMagnetOffset(tempAdjustOffset, _moveItem.OriginalPoint, _moveItem.DefaultLeftOffset, _moveItem.SelectItems, _operateMode);
                    }

                    // Each selected track shows its dragging adorner on the track it would land
                    // on, shifted by the pixel move distance; without an affected track the
                    // original track is used while its shifted index stays above 0. Only visible
                    // targets get an adorner.
                    foreach (var track in _moveItem.SelectTracks)
                    {
                        TrackViewModel affectTrack = track.GetAffectedTrack(_trackOffset);
                        if (affectTrack == null && track.GetTrackIndex() + _trackOffset > 0)
                        {
                            affectTrack = track;
                        }
                        if (affectTrack != null && affectTrack.IsVisible)
                        {
                            var trackItems = (track.Children.Where(item => ((VisualItemViewModel)item).IsSelected)).Select(item => item as VisualItemViewModel).ToList<VisualItemViewModel>();
                            affectTrack.UpdateDraggingAdrner(trackItems, tempAdjustOffset - _moveItem.OriginalPoint);
                            tracks.Add(affectTrack);                            
                        }
                    }

                    // Each target is asked whether it accepts the move; the first refusal sets
                    // Link and stops the loop, leaving _isAllowDrop false.
                    double moveOffset = tempAdjustOffset - _moveItem.OriginalPoint;
                    foreach (var track in _moveItem.SelectTracks)
                    {
                        TrackViewModel affectTrack = track.GetAffectedTrack(_trackOffset);
                        if (affectTrack == null && track.GetTrackIndex() + _trackOffset > 0)
                        {
                            affectTrack = track;
                        }
                        if (affectTrack != null)
                        {
                            _isAllowDrop = affectTrack.QueryCanDrop(moveOffset, _operateMode, _dragStatus, track, _hasAddtionalAudioStream, null);
                            if (!_isAllowDrop)
                            {
                                e.Effects = DragDropEffects.Link;
                                _effects = e.Effects;
                                break;
                            }
                        }
                    }

                    _orginalOffset = tempAdjustOffset;
                    // leftItemStartTime holds a pixel position: the left item's start plus the
                    // move distance. Example: a left item at 500 px, grabbed at OriginalPoint 620
                    // and now at 700, gives 580.
                    double leftItemStartTime = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, _moveItem.LeftItem.StartTime) + _orginalOffset - _moveItem.OriginalPoint;
                    // The dragging line spans all tracks that allow actions in the shift modes, is
                    // passed null for InsertAt, and otherwise covers the tracks collected above.
                    if (_operateMode == TrackOperateMode.ShiftAndInsert || _operateMode == TrackOperateMode.ShiftAndReplace)
                    {
                        tracks = timelineVM.GetAllTracks().Where(track => track.AllowAction).ToList();
                    }
                    else if (_operateMode == TrackOperateMode.InsertAt)
                    {
                        tracks = null;
                    }
                    timelineVM.InsertOffset = leftItemStartTime;
                    timelineVM.UpdateDraggingline(leftItemStartTime, tracks);
                    return;
                }

            }
            else
            {
                // Add branch: the status is set to AddItem before validation, and the source
                // adorner is disabled again.
                _dragStatus = DragStatus.AddItem;
                UpdateSourceDragAdorner(e, false);
                UpdateAllowDragStatus(e);

                if (_dragStatus == DragStatus.AddItem)
                {
                    // The tip is published only when the first dragged item's type intersects
                    // TipSupportMediaTypes.
                    if (_addItems != null && _addItems.Count > 0 && (_addItems[0].Type & TipSupportMediaTypes) != AssetType.None)
                    {
                        EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.AddString, new TipMessage(InfoFieldType.Message, EditViewModel.DragAssetsTip)));
                    }

                    if (timelineVM.IsMagnetSelected)
                    {
                        tempAdjustOffset = timelineVM.MagnetHelper.GetMagnetOffset(tempAdjustOffset, _addItems, _operateMode);
                    }

                    if (_targetTrack.QueryCanDrop(tempAdjustOffset, _operateMode, _dragStatus, null, _hasAddtionalAudioStream, null))
                    {
                        e.Effects = DragDropEffects.Link;
                        _effects = e.Effects;
                    }
                    // The dragging adorner is drawn only on a visible target.
                    if (_targetTrack.IsVisible)
                    {
                        _targetTrack.UpdateDraggingAdrner(_addItems, tempAdjustOffset);
                        tracks.Add(_targetTrack);
                    }
                    _orginalOffset = tempAdjustOffset;

                    // A video target that will also receive audio adds its audio track to the
                    // dragging-line tracks.
                    if (_targetTrack is VideoTrackViewModel && ((VideoTrackViewModel)_targetTrack).IsAffectAudioTrack(_addItems))
                    {
                        tracks.Add((TrackViewModel)((VideoTrackViewModel)_targetTrack).AudioTrack);
                    }

                    if (_operateMode == TrackOperateMode.ShiftAndInsert || _operateMode == TrackOperateMode.ShiftAndReplace)
                    {
                        tracks = timelineVM.GetAllTracks().Where(track => track.AllowAction).ToList();
                    }
                    else if (_operateMode == TrackOperateMode.InsertAt)
                    {
                        tracks = null;
                    }

                    timelineVM.InsertOffset = _orginalOffset;
                    timelineVM.UpdateDraggingline(_orginalOffset, tracks);
                }
            }
        }

        /// <summary>
        /// Turns the drag source's adorner on or off when the data carries DragAssets; other
        /// payloads are ignored.
        /// </summary>
        private static void UpdateSourceDragAdorner(DragEventArgs e, bool isEnable)
        {
            if (e.Data.GetDataPresent(typeof(DragAssets)))
            {
                DragAssets assets = e.Data.GetData(typeof(DragAssets)) as DragAssets;
                if (assets != null)
                {
                    assets.DragSource.IsDragAdornerEnable = isEnable;
                }
            }
        }

        /// <summary>
        /// Leaving the timeline: an Explorer drag just drops its handler; an internal drag
        /// publishes Over, resets the drag state, clears info tips, re-enables the source adorner
        /// and clears the magnet cache.
        /// </summary>
        public void OnDragLeave(object sender, DragEventArgs e)
        {
            if (e.IsFromWindowsExplorer())
            {
                this.ExplorerDragDrop = null;
                EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(ItemAction.Over));
                return;
            }

            if (!_isAllowDrop)
            {
                e.Effects = DragDropEffects.Link;
                _effects = e.Effects;
            }
            EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(ItemAction.Over));

            ClearDragResources();

            ((CompositeWpfEvent<InfoFieldEventArgs>)EditingSolution.GetEvent<InfoFieldEvent>()).Publish(new InfoFieldEventArgs(InfoFieldAction.ClearAll, new TipMessage(InfoFieldType.Message, null)));
            UpdateSourceDragAdorner(e, true);

            this.timelineVM.MagnetHelper.ClearMagnetCache();
        }

        /// <summary>
        /// Recomputes drag feedback on each move: target, mode and status are re-evaluated, then
        /// adorners, drop permission and the dragging line are updated for a move or an add, while
        /// a refused drag shows the insert line at the current time only while Ctrl is held. The
        /// event is marked handled on each path.
        /// </summary>
        public void OnDragOver(object sender, DragEventArgs e)
        {
            if (e.IsFromWindowsExplorer())
            {
                this.ExplorerDragDrop.OnDragOver(e);
                e.Handled = true;
                return;
            }

            if (!_isValidDropObjects)
            {
                e.Effects = DragDropEffects.Link;
                e.Handled = true;
                return;
            }

            // The status is reset from the data format on each event, because
            // UpdateAllowDragStatus only narrows MoveItem or AddItem and a NotAllow from an
            // earlier event would otherwise stay.
            if (e.Data.GetDataPresent(typeof(MoveItem)))
            {
                _dragStatus = DragStatus.MoveItem;
            }
            else
            {
                _dragStatus = DragStatus.AddItem;
            }

            // With nothing changed since the last event, or no track under the pointer, adorners
            // are left as they are and the effect is Link.
            if (!IsReasonableEvent(e))
            {
                e.Effects = DragDropEffects.Link;
                e.Handled = true;

                return;
            }
            _effects = DragDropEffects.All;

            UpdateAllowDragStatus(e);

            // Keep the timeline cursor marker following the mouse while dragging.
            DraggingOverMoveCursorMarker();

            if (_dragStatus != DragStatus.NotAllow)
            {
                _isAllowDrop = true;
                List<TrackViewModel> tracks = new List<TrackViewModel>();
                double tempAdjustOffset = _adjustOffset;

                if (_dragStatus == DragStatus.MoveItem)
                {
                    tempAdjustOffset = tempAdjustOffset >= _moveItem.DefaultLeftOffset ? tempAdjustOffset : _moveItem.DefaultLeftOffset;

                    if (timelineVM.IsMagnetSelected)
                    {
                        tempAdjustOffset = timelineVM.MagnetHelper.GetMagnetOffset(tempAdjustOffset, _moveItem.OriginalPoint, _moveItem.DefaultLeftOffset, _moveItem.SelectItems, _operateMode);
                    }

                    // Tracks are ordered by index so those on the side the selection moves toward
                    // come first: ascending for a negative offset, descending otherwise. The new
                    // order is stored back into the MoveItem, and MoveItems sorts the same way.
                    if (_trackOffset < 0)
                    {
                        _moveItem.SelectTracks = _moveItem.SelectTracks.OrderBy(tk => tk.GetTrackIndex()).ToList();
                    }
                    else
                    {
                        _moveItem.SelectTracks = _moveItem.SelectTracks.OrderByDescending(tk => tk.GetTrackIndex()).ToList();
                    }

                
                    foreach (var track in _moveItem.SelectTracks)
                    {
                        TrackViewModel affectTrack = track.GetAffectedTrack(_trackOffset);
                        // Same fallback as in OnDragEnter and MoveItems: without an affected
                        // track, the original track is used while its shifted index stays above 0.
                        if (affectTrack == null && track.GetTrackIndex() + _trackOffset > 0)
                        {
                            affectTrack = track;
                        }
                        if (affectTrack != null)
                        {
                            var trackItems = (track.Children.Where(item => ((VisualItemViewModel)item).IsSelected)).Select(item => item as VisualItemViewModel).ToList<VisualItemViewModel>();
                            affectTrack.UpdateDraggingAdrner(trackItems, tempAdjustOffset - _moveItem.OriginalPoint);
                            tracks.Add(affectTrack);
                        }
                        else
                        {
                            // A track with no landing place shows the insert line on the effect
                            // track; on drop, MoveItems creates a new track for such tracks.
                            EffectTrackViewModel effectTrakc = (EffectTrackViewModel)timelineVM.Children[0];
                            effectTrakc.ShouldShowInsertline = true;
                        }

                    }

                    double moveOffset = tempAdjustOffset - _moveItem.OriginalPoint;
                    foreach (var track in _moveItem.SelectTracks)
                    {
                        TrackViewModel affectTrack = track.GetAffectedTrack(_trackOffset);
                        if (affectTrack == null && track.GetTrackIndex() + _trackOffset > 0)
                        {
                            affectTrack = track;
                        }
                        if (affectTrack != null)
                        {
                            // Same acceptance loop as in OnDragEnter: the first refusal sets Link
                            // and ends the loop.
                            _isAllowDrop = affectTrack.QueryCanDrop(moveOffset, _operateMode, _dragStatus, track, _hasAddtionalAudioStream, null);
                            if (!_isAllowDrop)
                            {
                                e.Effects = DragDropEffects.Link;
                                _effects = e.Effects;
                                break;
                            }
                        }
                    }

                    _orginalOffset = tempAdjustOffset;

                    // Same left-edge pixel computation as in OnDragEnter.
                    double leftStartTime = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, _moveItem.LeftItem.StartTime) + _orginalOffset - _moveItem.OriginalPoint;
                    if (_operateMode == TrackOperateMode.ShiftAndInsert || _operateMode == TrackOperateMode.ShiftAndReplace)
                    {
                        tracks = timelineVM.GetAllTracks().Where(track => track.AllowAction).ToList();
                    }
                    else if (_operateMode == TrackOperateMode.InsertAt)
                    {
                        tracks = null;
                    }
                    timelineVM.InsertOffset = leftStartTime;
                    timelineVM.UpdateDraggingline(leftStartTime, tracks);

                    ((CompositeWpfEvent<InfoFieldEventArgs>)EditingSolution.GetEvent<InfoFieldEvent>()).Publish(new InfoFieldEventArgs(InfoFieldAction.AddString, new TipMessage(InfoFieldType.Message, EditViewModel.DragVisualItemsTip)));
                }
                else if (_dragStatus == DragStatus.AddItem)
                {
                    if (_addItems != null && _addItems.Count > 0 && (_addItems[0].Type & TipSupportMediaTypes) != AssetType.None)
                    {
                        ((CompositeWpfEvent<InfoFieldEventArgs>)EditingSolution.GetEvent<InfoFieldEvent>()).Publish(new InfoFieldEventArgs(InfoFieldAction.AddString, new TipMessage(InfoFieldType.Message, EditViewModel.DragAssetsTip)));
                    }
                    if (timelineVM.IsMagnetSelected)
                    {
                        tempAdjustOffset = timelineVM.MagnetHelper.GetMagnetOffset(tempAdjustOffset, _addItems, _operateMode);
                    }

                    DraggingItem firstItem = null;
                    // Ctrl selects ShiftAndReplace, and ReplaceItem handles exactly one item, so
                    // Ctrl with several items refuses the drop.
                    bool isControlDown = (e.KeyStates & DragDropKeyStates.ControlKey) != 0;
                    int itemCount = 0;
                    if (_addItems != null && _addItems.Count > 0)
                    {
                        firstItem = _addItems[0];
                        itemCount = _addItems.Count;
                    }

                    if (isControlDown && itemCount > 1)
                    {
                        _isAllowDrop = false;
                    }
                    else
                    {
                        _isAllowDrop = _targetTrack.QueryCanDrop(tempAdjustOffset, _operateMode, _dragStatus, null, _hasAddtionalAudioStream, firstItem);
                    }
                    // A refused add resets the mode to InsertAt and marks the effect Link.
                    if (!_isAllowDrop)
                    {
                        _operateMode = TrackOperateMode.InsertAt;
                        e.Effects = DragDropEffects.Link;
                        _effects = e.Effects;
                    }
                    if (_addItems != null && _addItems.Count > 0)
                    {
                        UpdateSourceDragAdorner(e, false);
                    }
                    // Unlike the enter handler, the adorner is updated even on a hidden target;
                    // only the dragging-line list skips it.
                    _targetTrack.UpdateDraggingAdrner(_addItems, tempAdjustOffset);
                    if (_targetTrack.IsVisible)
                    {
                        tracks.Add(_targetTrack);
                    }
                    _orginalOffset = tempAdjustOffset;
                    if (_targetTrack is VideoTrackViewModel && ((VideoTrackViewModel)_targetTrack).IsAffectAudioTrack(_addItems))
                    {
                        tracks.Add((TrackViewModel)((VideoTrackViewModel)_targetTrack).AudioTrack);
                    }

                    // Here only ShiftAndInsert widens the dragging line to all tracks;
                    // ShiftAndReplace keeps the collected tracks.
                    if (_operateMode == TrackOperateMode.ShiftAndInsert)
                    {
                        tracks = timelineVM.GetAllTracks().Where(track => track.AllowAction).ToList();
                    }
                    else if (_operateMode == TrackOperateMode.InsertAt)
                    {
                        tracks = null;
                    }
                    timelineVM.InsertOffset = _orginalOffset;
                    timelineVM.UpdateDraggingline(_orginalOffset, tracks);
                }
                else if (_dragStatus == DragStatus.EffectDrag)
                {
                    if (_addItems != null && _addItems.Count > 0 && (_addItems[0].Type & TipSupportMediaTypes) != AssetType.None)
                    {
                        ((CompositeWpfEvent<InfoFieldEventArgs>)EditingSolution.GetEvent<InfoFieldEvent>()).Publish(new InfoFieldEventArgs(InfoFieldAction.AddString, new TipMessage(InfoFieldType.Message, EditViewModel.DragAssetsTip)));
                    }
                }

                // Keeps the last computed offset for each allowed status, EffectDrag included.
                _orginalOffset = tempAdjustOffset;
            }
            else
            {
                if (!((EffectTrackViewModel)timelineVM.Children[0]).ShouldShowInsertline)
                {
                    AssetType types = AssetType.None;
                    if (_addItems == null || _addItems.Count == 0 || ((_addItems[0].Type & types) == AssetType.None))
                    {
                        e.Effects = DragDropEffects.Link;
                    }
                }

                // Refused drag: the insert offset moves to the current time's pixel position, and
                // the insert line is shown only while Ctrl is held.
                double newOffset = TimeLineConstant.ConvertTimeToUIWidth(timelineVM.Zoom, timelineVM.CurrentTime);
                if (timelineVM.InsertOffset != newOffset)
                {
                    timelineVM.InsertOffset = newOffset;
                }
                bool isVisible = (e.KeyStates & DragDropKeyStates.ControlKey) != 0;
                timelineVM.IsInsertLineVisible = isVisible;
            }

            e.Handled = true;
        }
        
        /// <summary>
        /// Completes a drop. Explorer drops are recorded through GAnalyticsHelper, handed to their
        /// handler and the handler discarded. Internal drops restore the source adorner, hide the
        /// insert line, clear tips and re-validate; a NotAllow status, a refused last check or a
        /// project-item-count licence limit of 0 or less ends the drag. Moves run directly, adds
        /// store the data and run behind a progress dialog.
        /// </summary>
        public void OnDrop(object sender, DragEventArgs e)
        {
            if (e.IsFromWindowsExplorer())
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 3", "Drag files from Windows Explporer to Project", "General", "Editing screen");
                this.ExplorerDragDrop.OnDrop(e);
                this.ExplorerDragDrop = null;
                return;
            }

            DragAssets assets = e.Data.GetData(typeof(DragAssets)) as DragAssets;
            if (assets != null)
            {
                assets.DragSource.IsDragAdornerEnable = true;
            }

            timelineVM.IsInsertLineVisible = false;
            ((CompositeWpfEvent<InfoFieldEventArgs>)EditingSolution.GetEvent<InfoFieldEvent>()).Publish(new InfoFieldEventArgs(InfoFieldAction.ClearAll, new TipMessage(InfoFieldType.Message, null)));

            // UpdateAllowDragStatus runs once more with the drop's data before the decision below.
            UpdateAllowDragStatus(e);
            this.timelineVM.MagnetHelper.ClearMagnetCache();
            if (_dragStatus == DragStatus.NotAllow ||
                !_isAllowDrop ||
                LicenseHelper.GetLimitationValue(LicenseLimitationId.ProjectItemCount, false, true) <= 0)
            {
                EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(ItemAction.Over));
                ClearDragResources();
                return;
            }

            if (_dragStatus == DragStatus.MoveItem)
            {
                MoveItems();
                return;
            }

            timelineVM.IsInsertLineVisible = false;
            ClearSectedAdorners();

            // Kept for AddItems, which runs later from the dialog's SourceInitialized handler.
            _dropData = e.Data;
            ShowProgressDialog();
        }

        #region Progress Dialog
        /// <summary>
        /// Opens an indeterminate, non-cancellable modal dialog; the add runs from its
        /// SourceInitialized handler, inside the ShowDialog call.
        /// </summary>
        private void ShowProgressDialog()
        {
            _progressViewModel = new ProgressEventViewModel<int>(0, 100);
            _progressViewModel.IsCancelEnabled = false;
            _progressViewModel.IsIndeterminate = true;

            _progressDialog = new SelleVan.EditingUI.ProgressDlg(null);
            _progressDialog.DataContext = _progressViewModel;
            _progressDialog.IsFinished = false;

            _progressDialog.SourceInitialized += new EventHandler(_progressDialog_SourceInitialized);
            _progressDialog.ShowDialog();
        }

        /// <summary>
        /// Performs the add while the dialog is open: AddingAsynItemCount is raised around
        /// AddItems, and closing the dialog plus the follow-up events are queued at Background
        /// priority on the dispatcher.
        /// </summary>
        private void _progressDialog_SourceInitialized(object sender, EventArgs e)
        {
            // Captured because ClearDragResources sets _targetTrack to null before the queued
            // callback runs.
            TrackViewModel track = _targetTrack;
            timelineVM.AddingAsynItemCount++;
            IList<VisualItem> added = AddItems();
            ClearDragResources();
            timelineVM.AddingAsynItemCount--;

            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)delegate
            {
                if (_progressDialog != null)
                {
                    _progressDialog.SourceInitialized -= new EventHandler(_progressDialog_SourceInitialized);
                    _progressDialog.IsFinished = true;
                    _progressDialog.Close();
                }
                _progressDialog = null;
                _progressViewModel = null;
                LicenseHelper.ResetAdvertiseSession();
                FocusTimeline();

                // Only the first added item is announced; if it is an effect, its view model is
                // found on the captured track and selected in the property panel, expanding the
                // property tab when the effect palette or its property pane is collapsed.
                if (added != null && added.Count > 0)
                {
                    EditingSolution.GetEvent<ItemAddedEvent>().Publish(new ItemAddedEventArgs(new List<IMovieItem>() { added[0] as VisualItem }));

                    if (added[0] is EffectItem)
                    {
                        foreach (VisualItemViewModel item in track.Children)
                        {
                            if (item.DataModel == added[0] as VisualItem)
                            {
                                if (!EditingViewSolution.EditViewModel.IsEffectPaletteExpanded || !EditingViewSolution.EditViewModel.EffectPaletteViewModel.IsPropertyExpanded)
                                {
                                    EditingSolution.GetEvent<PropertyExpandTabEvent>().Publish(EventArgs.Empty);
                                }
                                EditingSolution.GetEvent<PropertyActionEvent>().Publish(new PropertyActionEventArgs(PropertyAction.Select, item));
                            }
                        }
                    }
                }
            });
        }

        #endregion

        /// <summary>
        /// Moves the dragged selection inside one undo step: tracks with a landing place move
        /// there, tracks without one get a new track, and in ShiftAndInsert mode the other tracks
        /// are shifted to make room once something moved.
        /// </summary>
        private void MoveItems()
        {
            timelineVM.UndoHistory.Start("Move items on timeline", EditingViewSolution.OnTimelineChanged);

            List<TrackViewModel> alreadyMovedTrack = new List<TrackViewModel>();
            List<TrackViewModel> allTracks = timelineVM.GetAllTracks();
            bool changed = false;

            long droppedItemStart = 0;
            long droppedItemEnd = 0;

            if (_dragStatus == DragStatus.MoveItem)
            {
                _trackOffset = _targetTrack.GetTrackIndex() - _moveItem.StartTrackIndex;

                // relativeStart is the move distance as a time; movedItemStart and
                // movedItemDuration span from the leftmost item's start to the rightmost item's
                // end. Example: left at 2000, right at 6000 with duration 1000 and a move of 500
                // give start 2500 and duration 5000.
                long relativeStart = TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, _orginalOffset - _moveItem.OriginalPoint);
                long movedItemStart = _moveItem.LeftItem.StartTime + relativeStart;
                long movedItemDuration = _moveItem.RightItem.StartTime + _moveItem.RightItem.Duration - _moveItem.LeftItem.StartTime;

                Dictionary<TrackViewModel, TrackViewModel> needMoveToLinkedTrackDic = new Dictionary<TrackViewModel, TrackViewModel>();


                //Selected items need to be moved first to tracks below.
                List<TrackViewModel> tempSelectedTracks = null;
                if (_trackOffset < 0)
                {
                    tempSelectedTracks = _moveItem.SelectTracks.OrderBy(tk => tk.GetTrackIndex()).ToList();
                }
                else
                {
                    tempSelectedTracks = _moveItem.SelectTracks.OrderByDescending(tk => tk.GetTrackIndex()).ToList();
                }

                List<TrackViewModel> needNewTracks = new List<TrackViewModel>();
                // Tracks with a landing place go into the map from source to target; the rest are
                // queued for new tracks.
                for (int i = 0; i < tempSelectedTracks.Count; i++)
                {
                    TrackViewModel newTrack = tempSelectedTracks[i].GetAffectedTrack(_trackOffset);
                    if (newTrack == null && tempSelectedTracks[i].GetTrackIndex() + _trackOffset > 0)
                    {
                        newTrack = tempSelectedTracks[i];
                    }
                    if (newTrack != null)
                    {
                        alreadyMovedTrack.Add(newTrack);
                        needMoveToLinkedTrackDic.Add(tempSelectedTracks[i], newTrack);
                    }
                    else
                    {
                        needNewTracks.Add(tempSelectedTracks[i]);
                    }
                }
                // Queued tracks are handled from the highest index down.
                needNewTracks = needNewTracks.OrderByDescending(track => track.GetTrackIndex()).ToList();

                bool isShiftAndAllowed = false;

                // Ctrl held at drop time is passed as isShiftAndAllowed to each MoveIemsToTrack
                // call.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    isShiftAndAllowed = true;
                }


                for (int i = 0; i < needNewTracks.Count; i++)
                {
                    TrackViewModel newTrack = null;

                    bool isVideo = needNewTracks[i] is VideoTrackViewModel;
                    bool needCreateNewTrack = false;

                    // An audio track whose partner was handled earlier in this loop goes to the
                    // top video track's audio track, made visible first; that top video track is
                    // the one the video branch below takes after AddTrack.
                    if (i > 0)
                    {
                        for (int j = 0; j < i; j++)
                        {
                            if (needNewTracks[i].IsRelativeTrack(needNewTracks[j]) && !isVideo)
                            {
                                newTrack = ((VideoTrackViewModel)timelineVM.TopVideoTrackViewModel).AudioTrack;

                                ((AudioTrackViewModel)newTrack).IsVisible = true;
                                if (needNewTracks[i].MoveIemsToTrack(newTrack, relativeStart,
                                    _operateMode, movedItemStart, movedItemDuration, isShiftAndAllowed))
                                {
                                    changed = true;
                                }
                                needCreateNewTrack = true;

                                break;
                            }
                        }
                    }
                    if (!needCreateNewTrack)
                    {
                        // Otherwise a new track is added: a video track is then taken as
                        // TopVideoTrackViewModel, an audio one as the audio track of the video
                        // track three entries from the end of Children.
                        timelineVM.AddTrack(isVideo, !isVideo);
                        if (isVideo)
                        {
                            newTrack = timelineVM.TopVideoTrackViewModel;
                        }
                        else
                        {
                            newTrack = ((VideoTrackViewModel)timelineVM.Children[timelineVM.Children.Count - 3]).AudioTrack;
                        }
                        if (needNewTracks[i].MoveIemsToTrack(newTrack, relativeStart,
                            _operateMode, movedItemStart, movedItemDuration, isShiftAndAllowed))
                        {
                            changed = true;
                        }
                    }
                }





                //sync audio track.
                foreach (var p in needMoveToLinkedTrackDic)
                {
                    // Tracks with an existing landing place are moved after the new tracks are
                    // filled.
                    if (p.Key.MoveIemsToTrack(p.Value, relativeStart,
                         _operateMode, movedItemStart, movedItemDuration, isShiftAndAllowed))
                    {
                        changed = true;
                    }
                }

                // In ShiftAndInsert, once something moved, each other track that allows actions
                // and was not a landing place is shifted by the moved span.
                if (_operateMode == TrackOperateMode.ShiftAndInsert && changed)
                {
                    foreach (TrackViewModel tempTrack in allTracks)
                    {
                        if (!alreadyMovedTrack.Contains(tempTrack) && tempTrack.AllowAction)
                        {
                            tempTrack.ShiftTrack(movedItemStart, movedItemDuration);
                        }
                    }
                }
                _moveItem = null;
            }

            // Ends the drag: publishes Over, resets the drag state and commits the undo step, then
            // refreshes the selection commands.
            EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(ItemAction.Over));
            ClearDragResources();

            timelineVM.UndoHistory.Commit();

            /*Check if viewport need to be changed*/
            if (droppedItemStart < droppedItemEnd)
                timelineVM.OnAssetsDropped(droppedItemStart, droppedItemEnd);

            timelineVM.UpdateSelectionCommands();
        }

        /// <summary>
        /// Shown only while the configuration flag is unset; the checkbox, read after the modal
        /// dialog closes, writes its value back to that flag and the configuration is saved.
        /// </summary>
        private static void ShowSnapToBeatMarkerWarningDlg()
        {
            if (EditingSolution.Configuration.ConfirmDialog.SnapToBeatMarkerWarningInAdvancedMode)
            {
                return;
            }

            // The checkbox is the panel's second child, which the read-back below relies on.
            StackPanel panel = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(20, 0, 0, 0) };
            panel.Children.Add(new TextBlock() { Text = Strings.EditingUIMessageSnapToBeatMarker, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new CheckBox() { Content = Strings.GetString("EditingUI.NeverDisplayAgain"), Name = "NeverShowAgain", IsChecked = false, Margin = new Thickness(0, 20, 0, 0) });

            MessageBox.Show(panel, null, MessageBoxButtons.OK, MessageBoxImage.Warning);
            bool? isChecked = ((CheckBox)panel.Children[1]).IsChecked;
            if (isChecked != null)
            {
                EditingSolution.Configuration.ConfirmDialog.SnapToBeatMarkerWarningInAdvancedMode = (bool)isChecked;
                EditingSolution.Configuration.Save();
            }
        }

        /// <summary>
        /// Adds the dropped items inside one undo step: settings checks run on the converted items,
        /// the selection is cleared, the items go through ReplaceItem for ShiftAndReplace or
        /// AddItems otherwise, and in ShiftAndInsert the untouched tracks are shifted by the total
        /// added duration.
        /// </summary>
        private IList<VisualItem> AddItems()
        {
            List<VisualItem> addItems = null;
            if (_dragStatus == DragStatus.AddItem)
            {
                addItems = TimelineHelper.GetVisualItemFromDataObject(_dropData);
                TimelineSettingHelper.CheckTimelineSettingFirstTime(addItems, false, false);
                TimelineSettingHelper.CheckLimitedTLSettingFirstTime(addItems, false, false);
            }

            timelineVM.UndoHistory.Start("Add items to timeline", EditingViewSolution.OnTimelineChanged);

            long droppedItemStart = 0;
            long droppedItemEnd = 0;

            if (_dragStatus == DragStatus.AddItem)
            {
                timelineVM.ClearAllSelectors();
                addItems = TimelineHelper.GetVisualItemFromDataObject(_dropData);
                if (addItems != null && addItems.Count > 0)
                {
                    List<TrackViewModel> allTracks = null;
                    List<TrackViewModel> addedItemsTracks = null;
                    // The receiving tracks are recorded before inserting so they are left out of
                    // the shift afterwards.
                    if (_operateMode == TrackOperateMode.ShiftAndInsert)
                    {
                        allTracks = timelineVM.GetAllTracks();
                        addedItemsTracks = new List<TrackViewModel>();
                        addedItemsTracks.Add(_targetTrack);
                        if (_targetTrack is VideoTrackViewModel && ((VideoTrackViewModel)_targetTrack).IsAffectAudioTrack(_addItems))
                        {
                            addedItemsTracks.Add((TrackViewModel)((VideoTrackViewModel)_targetTrack).AudioTrack);
                        }
                    }

                    if (_operateMode == TrackOperateMode.ShiftAndReplace)
                    {
                        ReplaceItem(addItems, timelineVM, _targetTrack, _orginalOffset, _operateMode);
                    }
                    else
                    {
                        AddItems(addItems, timelineVM, _targetTrack, _orginalOffset, _operateMode);
                    }

                    // The dropped range runs from the first item's start to the last item's end
                    // after insertion and feeds the Over event and OnAssetsDropped.
                    droppedItemStart = addItems.First().StartTime;
                    droppedItemEnd = addItems.Last().StartTime + addItems.Last().Duration;
                    if (_operateMode == TrackOperateMode.ShiftAndInsert && allTracks != null && addedItemsTracks != null)
                    {
                        foreach (TrackViewModel track in allTracks)
                        {
                            if (!addedItemsTracks.Contains(track) && track.AllowAction)
                            {
                                // Example: a drop offset converting to 12000 and items of 2000,
                                // 3000 and 1000 shift each other track by 6000 from 12000.
                                track.ShiftTrack(TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, _orginalOffset),
                                 addItems.Sum(item => item.Duration));
                            }
                        }
                    }

                    _targetTrack.IsDraggingAdornerVisiable = false;
                    if (trackContentViewer != null) trackContentViewer.Focus();
                }
            }
            // The dropped range goes with the Over event; it stays 0 to 0 when nothing was added,
            // and OnAssetsDropped runs only for a non-empty range.
            EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(ItemAction.Over, null, droppedItemStart, droppedItemEnd));
            timelineVM.UndoHistory.Commit();

            /*Check if viewport need to be changed*/
            if (droppedItemStart < droppedItemEnd)
                timelineVM.OnAssetsDropped(droppedItemStart, droppedItemEnd);

            return addItems;
        }

        // This replace is for drag and drop from EasyAccess rather than dragging from timeline itself.
        // ShitAndReplace replace feature for dragging from timeline would be implemented in Track.CompleteMoveItems()
        public static void ReplaceItem(List<VisualItem> addItems, TimelineViewModel timelineVM, TrackViewModel targetTrack,
            double orginalOffset, TrackOperateMode operateMode = TrackOperateMode.InsertAt)
        {
            // Replacement works with exactly one item; any other count returns without change.
            if (addItems == null || addItems.Count != 1)
            {
                return;
            }
            if (timelineVM == null || targetTrack == null)
            {
                return;
            }

            // Timeline length before the change, used by the seamless-audio trim at the end.
            long oldAudioItemEndTime = timelineVM.DurationWithInvisilbleItems;

            // Custom text and effect items load their own properties before use.
            foreach (VisualItem item in addItems)
            {
                if (item is TextItem && ((TextItem)item).IsCustom)
                {
                    ((TextItem)item).LoadMyProperties();
                    continue;
                }
                if (item is EffectItem && ((EffectItem)item).IsCustom)
                {
                    ((EffectItem)item).LoadMyProperties();
                }
            }

            // The item to replace is the first one whose span holds the drop time, start inclusive
            // and end exclusive. Example: items at 0 to 4000 and 4000 to 9000 with a drop at 4000
            // pick the second.
            long droppedPosition = TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, orginalOffset);
            VisualItem itemToBeReplaced = null;
            foreach (VisualItem vItem in targetTrack.DataModel.Items)
            {
                if (vItem.StartTime <= droppedPosition &&
                    vItem.StartTime + vItem.Duration > droppedPosition)
                {
                    itemToBeReplaced = vItem;
                    break;
                }
            }

            if (itemToBeReplaced != null)
            {
                var sourceItem = addItems[0] as ImageItem;
                var movingSourceItem = (addItems[0]);
                var effectItem = addItems[0] as EffectItem;

                AudioItem sourceAudioItem = null;
                // For a video replacement the target track creates a separate audio item to stand
                // in for its sound.
                if (movingSourceItem is VideoItem)
                {
                    sourceAudioItem = targetTrack.CreateReplacementSourceAudioItem(movingSourceItem);
                }

                // Image and effect items skip the length check; others must pass
                // CheckDurationCanReplace or the method returns.
                if ((sourceItem == null && effectItem == null) && !CheckDurationCanReplace(itemToBeReplaced, addItems[0], sourceAudioItem))
                {
                    return;
                }

                bool isOldItemHasLinkedItem = HasLinkedItem(itemToBeReplaced);
                bool hasRepAudioItem = (sourceAudioItem != null);

                // Four cases: no link on either side is a plain replace; otherwise both pairs are
                // unlinked, then an old unlinked item is replaced by its visual or audio
                // counterpart, a new item without audio replaces the visual and removes the old
                // audio, and new audio with an old link replaces both halves and relinks the new
                // pair.
                if (!isOldItemHasLinkedItem && !hasRepAudioItem)
                {
                    //since we can clear previous track state, we build new items if possible
                    targetTrack.DataModel.Replace(itemToBeReplaced, addItems[0], false, true);
                }
                else
                {
                    VisualItem oldLinkedVisualItem = null;
                    AudioItem oldLinkedAudioItem = null;
                    AudioTrack audioParentTrack = null;
                    // Sorts the old item into its visual and audio halves: a video or image item
                    // is the visual half with its linked audio, anything else is taken as the
                    // audio half with its linked visual.
                    if (itemToBeReplaced is VideoItem || itemToBeReplaced is ImageItem)
                    {
                        oldLinkedVisualItem = itemToBeReplaced;
                        if (itemToBeReplaced is VideoItem)
                        {
                            oldLinkedAudioItem = (((itemToBeReplaced as VideoItem) as SourceItem).LinkedItem as AudioItem);
                        }
                        else
                        {
                            oldLinkedAudioItem = (((itemToBeReplaced as ImageItem) as SourceItem).LinkedItem as AudioItem);
                        }
                    }
                    else
                    {
                        oldLinkedAudioItem = itemToBeReplaced as AudioItem;
                        oldLinkedVisualItem = (oldLinkedAudioItem as SourceItem).LinkedItem;
                    }

                    // The old audio is unlinked and its AudioTrack found so it can be replaced or
                    // removed in its own track.
                    if (oldLinkedAudioItem != null)
                    {
                        oldLinkedAudioItem.RemoveLinkedItem();
                        audioParentTrack = oldLinkedAudioItem.FindParent<AudioTrack>();
                    }

                    // The new items are unlinked too before being placed.
                    SourceItem newVisualItem = movingSourceItem as SourceItem;
                    if (newVisualItem != null)
                    {
                        ((movingSourceItem as SourceItem) as SourceItem).RemoveLinkedItem();
                    }

                    if (sourceAudioItem != null)
                    {
                        sourceAudioItem.RemoveLinkedItem();
                    }

                    if (hasRepAudioItem && !isOldItemHasLinkedItem)
                    {
                        // The item to be replaced is an audio only item.
                        if (oldLinkedVisualItem != null)
                        {
                            targetTrack.DataModel.Replace(oldLinkedVisualItem,
                                movingSourceItem, false, true);
                        }
                        else
                        {
                            audioParentTrack.Replace(oldLinkedAudioItem, sourceAudioItem, false, true);
                        }
                    }
                    else if (!hasRepAudioItem)
                    {
                        if (movingSourceItem is VideoItem)
                        {
                            targetTrack.DataModel.Replace(oldLinkedVisualItem,
                                               movingSourceItem, false, true);

                            if (audioParentTrack != null)
                            {
                                audioParentTrack.Remove(oldLinkedAudioItem);
                            }
                        }
                        else if (movingSourceItem is ImageItem)
                        {
                            targetTrack.DataModel.Replace(oldLinkedVisualItem,
                                               movingSourceItem, false, true);
                            if (audioParentTrack != null)
                            {
                                audioParentTrack.Remove(oldLinkedAudioItem);
                            }
                        }
                    }
                    else
                    {
                        targetTrack.DataModel.Replace(oldLinkedVisualItem, movingSourceItem, false, true);
                        if (audioParentTrack != null)
                        {
                            audioParentTrack.Replace(oldLinkedAudioItem, sourceAudioItem, false, true);
                        }

                        // The new video and audio are linked to each other after both are in
                        // place.
                        LinkVideoAndAudio(movingSourceItem, sourceAudioItem);
                    }
                }
            }
            else
            {
                return;
            }

            // Snapping to beat markers is skipped for ShiftAndInsert. Audio items with beats from
            // the drop time onward are fetched; when rebuilding returns items they replace
            // addItems, a warning is shown if dialogConfirmed is set, and random transitions
            // follow the configuration flag.
            bool shouldApplyRandomTransitions = false;
            List<VisualItem> snapToBeatItems = null;
            if (operateMode != TrackOperateMode.ShiftAndInsert && addItems.Count > 0)
            {
                droppedPosition = TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, orginalOffset);
                List<AudioItem> audioItems = AudioBeatRuleHelper.GetAudioItemsWithBeats(timelineVM.DataModel, targetTrack.DataModel, droppedPosition, long.MaxValue);
                if (audioItems.Count>0)
                {
                    bool dialogConfirmed;
                    List<VisualItem> itemAfterSnapToBeatMarkers = AudioBeatRuleHelper.RebuildItemsBySnapToBeatMarker(droppedPosition, addItems, audioItems, out dialogConfirmed, out snapToBeatItems, true);
                    if(itemAfterSnapToBeatMarkers.Count>0)
                    {
                        if(dialogConfirmed)
                        {
                            ShowSnapToBeatMarkerWarningDlg();
                        }
                        addItems = itemAfterSnapToBeatMarkers;
                        shouldApplyRandomTransitions = EditingSolution.Configuration.ConfirmDialog.UseTransitionsWhenSnappingClips;

                    }
                }
            }

            //MFTECHSZ-3231:  To achieve deep copy, we need to reset IsSelected of each item, because (i)IsSelected is copied and
            //                (ii)EffectItem will add SelectionItem too; then we have double IsSelected in FilterItemViewModel.
            //NOTE: This method is a static method and it is diffrent from Track.CompleteMoveItems() which could make use of
            //      VisualItemViewModel.IsSelected. So now we need to initialize DataModel's IsSelected so that we can achieve deep copy.
            foreach (var item in addItems)
            {
                item.IsSelected = true;
            }

            //Set default scale for source item.
            foreach (VisualItem item in addItems)
            {
                // Source items get black bars removed when PipWizardHelper asks for it, then the
                // default scale effect from the current project setting.
                SourceItem newItem = item as SourceItem;
                if (newItem != null)
                {
                    if (PipWizardHelper.ShouldAutoRidBlackBars(newItem))
                    {
                        PipWizardHelper.RidBlackBars(newItem);
                    }
                    newItem.SetDefaultScaleEffectValueBySetting(EditingSolution.Manager.CurrentItem.Setting);
                }
            }

            if(shouldApplyRandomTransitions)
            {
                AudioBeatRuleHelper.ApplyRandomTransitions(addItems, EditingSolution.Manager.CurrentItem.Setting.FrameRate.DoubleValue);
            }

            // Seamless audio: a single seamless audio item placed in InsertAt mode is trimmed by
            // its gap to the old timeline end, or to the next item on its track when one follows.
            // Example: old end 30000 and an item at 20000 to 26000 give 4000; a next item at 28000
            // makes it 2000.
            if(addItems.Count==1 && (addItems[0] is AudioItem) && ((AudioItem)(addItems[0])).IsSeamless && operateMode == TrackOperateMode.InsertAt)
            {
                VisualItem itemToBeSeamless = addItems[0];
                long gap = oldAudioItemEndTime - itemToBeSeamless.StartTime - itemToBeSeamless.Duration;
                if(itemToBeSeamless.StartTime < oldAudioItemEndTime && gap != 0)
                {
                    int index = targetTrack.DataModel.ReadOnlyItems.IndexOf(itemToBeSeamless);
                    if(index < targetTrack.DataModel.ReadOnlyItems.Count-1)
                    {
                        gap = targetTrack.DataModel.ReadOnlyItems[index + 1].StartTime - itemToBeSeamless.StartTime - itemToBeSeamless.Duration;
                    }
                    itemToBeSeamless.Trim(false, gap, false, 0);
                }
            }
        }

        /// <summary>
        /// Links the two items both ways and selects the audio one; returns false without change if
        /// either is not a SourceItem.
        /// </summary>
        private static bool LinkVideoAndAudio(VisualItem newVideoItem, VisualItem newAudioItem)
        {
            SourceItem sourceVideoItem = newVideoItem as SourceItem;
            SourceItem sourceAudioItem = newAudioItem as SourceItem;

            if (sourceVideoItem != null && sourceAudioItem != null)
            {
                sourceVideoItem.LinkedItem = sourceAudioItem;
                sourceAudioItem.LinkedItem = sourceVideoItem;
                ((VisualItem)sourceAudioItem).IsSelected = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first view model on the track whose data is a video item with a positive
        /// OriginalAR and the same start and duration as sourceItem, or null.
        /// </summary>
        private static VisualItemViewModel FindPlaceHolderItem(SourceItem sourceItem, TrackViewModel trackViewModel)
        {
            foreach (VisualItemViewModel item in trackViewModel.Children)
            {
                if (item.DataModel is VideoItem)
                {
                    VideoItem videoItem = item.DataModel as VideoItem;

                    if (videoItem.OriginalAR > 0 &&
                        (videoItem.StartTime == sourceItem.StartTime &&
                        sourceItem.Duration == videoItem.Duration))
                        return item;
                }
            }
            return null;
        }

        /// <summary>
        /// True for a video, image or audio item that has a linked item; false for null and for any
        /// other type.
        /// </summary>
        public static bool HasLinkedItem(VisualItem item)
        {
            if (item == null)
            {
                return false;
            }
            if (item is VideoItem)
            {
                VideoItem targetItem = item as VideoItem;
                if (targetItem != null && targetItem.LinkedItem != null)
                {
                    return true;
                }
            }
            if (item is ImageItem)
            {
                ImageItem targetItem = item as ImageItem;
                if (targetItem != null && targetItem.LinkedItem != null)
                {
                    return true;
                }
            }
            if (item is AudioItem)
            {
                AudioItem targetItem = item as AudioItem;
                if (targetItem != null && targetItem.LinkedItem != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Inserts the dropped items at the given pixel offset: custom items load their properties,
        /// snapping to beat markers may rebuild the list, items are marked selected, and then they
        /// are inserted, scaled, optionally given random transitions and, for one seamless audio
        /// item, trimmed.
        /// </summary>
        public static void AddItems(List<VisualItem> addItems, TimelineViewModel timelineVM,
            TrackViewModel targetTrack, double orginalOffset, TrackOperateMode operateMode = TrackOperateMode.InsertAt)
        {
            if (addItems == null || addItems.Count <= 0)
            {
                return;
            }
            if (timelineVM == null || targetTrack == null)
            {
                return;
            }

            long oldAudioItemEndTime = timelineVM.DurationWithInvisilbleItems;

            foreach (VisualItem item in addItems)
            {
                if (item is TextItem && ((TextItem)item).IsCustom)
                {
                    ((TextItem)item).LoadMyProperties();
                    continue;
                }
                if (item is EffectItem && ((EffectItem)item).IsCustom)
                {
                    ((EffectItem)item).LoadMyProperties();
                }
            }

            bool shouldApplyRandomTransitions = false;
            List<VisualItem> snapToBeatItems = null;
            if (operateMode != TrackOperateMode.ShiftAndInsert && addItems.Count > 0)
            {
                long droppedPosition = TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, orginalOffset);
                List<AudioItem> audioItems = AudioBeatRuleHelper.GetAudioItemsWithBeats(timelineVM.DataModel, targetTrack.DataModel, droppedPosition, long.MaxValue);
                if (audioItems.Count > 0)
                {
                    bool dialogConfirmed;
                    List<VisualItem> itemAfterSnapToBeatMarkers = AudioBeatRuleHelper.RebuildItemsBySnapToBeatMarker(droppedPosition, addItems, audioItems, out dialogConfirmed, out snapToBeatItems, true);
                    if (itemAfterSnapToBeatMarkers.Count > 0)
                    {
                        if (dialogConfirmed)
                        {
                            ShowSnapToBeatMarkerWarningDlg();
                        }
                        addItems = itemAfterSnapToBeatMarkers;
                        shouldApplyRandomTransitions = EditingSolution.Configuration.ConfirmDialog.UseTransitionsWhenSnappingClips;

                    }
                }
            }

            //MFTECHSZ-3231:  To achieve deep copy, we need to reset IsSelected of each item, because (i)IsSelected is copied and
            //                (ii)EffectItem will add SelectionItem too; then we have double IsSelected in FilterItemViewModel.
            //NOTE: This method is a static method and it is diffrent from Track.CompleteMoveItems() which could make use of
            //      VisualItemViewModel.IsSelected. So now we need to initialize DataModel's IsSelected so that we can achieve deep copy.
            foreach (var item in addItems)
            {
                item.IsSelected = true;
            }

            // On a video track with snapped items, items go in one at a time: snapped ones
            // straight into the data model at the drop time, the rest through InsertItems at the
            // pixel offset.
            if (snapToBeatItems != null && snapToBeatItems.Count > 0 && targetTrack is VideoTrackViewModel)
            {
                long droppedOn = TimeLineConstant.ConvertUIWidthToTime(timelineVM.Zoom, orginalOffset);
                List<VisualItem> tempList = new List<VisualItem>();

                foreach (var item in addItems)
                {
                    tempList.Clear();
                    tempList.Add(item);
                    if (!snapToBeatItems.Contains(item))
                    {
                        targetTrack.InsertItems(tempList, orginalOffset, operateMode, DragStatus.AddItem);
                    }

                    else
                    {
                        targetTrack.DataModel.Insert(tempList, droppedOn, operateMode);
                    }
                }
            }
            else
            {
                // Otherwise all items go in together through the track's InsertItems at the pixel
                // offset.
                targetTrack.InsertItems(addItems, orginalOffset, operateMode, DragStatus.AddItem);
            }
            //Set default scale for source item.
            foreach (VisualItem item in addItems)
            {
                SourceItem newItem = item as SourceItem;
                if (newItem != null)
                {
                    if (PipWizardHelper.ShouldAutoRidBlackBars(newItem))
                    {
                        PipWizardHelper.RidBlackBars(newItem);
                    }
                    newItem.SetDefaultScaleEffectValueBySetting(EditingSolution.Manager.CurrentItem.Setting);
                }
            }

            if (shouldApplyRandomTransitions)
            {
                AudioBeatRuleHelper.ApplyRandomTransitions(addItems, EditingSolution.Manager.CurrentItem.Setting.FrameRate.DoubleValue);
            }

            if (addItems.Count == 1 && (addItems[0] is AudioItem) && ((AudioItem)(addItems[0])).IsSeamless && operateMode == TrackOperateMode.InsertAt)
            {
                VisualItem itemToBeSeamless = addItems[0];
                long gap = oldAudioItemEndTime - itemToBeSeamless.StartTime - itemToBeSeamless.Duration;
                if (itemToBeSeamless.StartTime < oldAudioItemEndTime && gap != 0)
                {
                    int index = targetTrack.DataModel.ReadOnlyItems.IndexOf(itemToBeSeamless);
                    if (index < targetTrack.DataModel.ReadOnlyItems.Count - 1)
                    {
                        gap = targetTrack.DataModel.ReadOnlyItems[index + 1].StartTime - itemToBeSeamless.StartTime - itemToBeSeamless.Duration;
                    }
                    itemToBeSeamless.Trim(false, gap, false, 0);
                }
            }
        }
        #endregion
    }
}
