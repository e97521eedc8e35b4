/*
 * Translates mouse and keyboard input on the pre-trim dialog into changes on its view model, and
 * keeps the horizontally scrolling time bar in step with those changes. The constructor hooks the
 * window-level events and the jog wheel, and AttachUIEvent hooks the named timeline elements. Each
 * mark-in, mark-out, trim-thumb and time-cursor drag follows one pattern: mouse-down captures the
 * pointer, records an offset and starts a DispatcherTimer. Each tick then reads the pointer,
 * clamps and rounds it to a frame position, writes the view model and scrolls the bar. Mouse-up,
 * or a tick that sees the button released, ends the drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.UICommon;
using SelleVan.Preview.Interface;
using SelleVan.Utilities;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// PreTrim event handling
    /// </summary>
    /// <remarks>
    /// The event handler of PreTrim user interface, it cooperation with PreTrim Presentation Model
    /// </remarks>
    public class PreTrimEventHelper : IEventHelper
    {
        #region MemberVariable
        /// <summary>
        /// The view model holds the marks, current time, zoom and playback state, and every handler
        /// reads or writes it; the constructor rejects a null one.
        /// </summary>
        private PreTrimViewModel PreTrimVM;
        private PreTrimDlg PreTrim;
         
        /// <summary>
        /// Frame the jog wheel counts from: the wheel's rounded step count is added to it to get
        /// the target time.
        /// </summary>
        private long StartWheelValue;
        /// <summary>
        /// Set while the pointer is dragged past either end of the wheel. The next in-range delta
        /// uses it to rebase StartWheelValue, and IsWheelThumbShuttling reports it.
        /// </summary>
        private bool IsShuttled = false;

        /// <summary>
        /// Shuttle speed factors chosen by how far the pointer is beyond the wheel, in steps of
        /// LargeChangePixel; the last entry is the cap.
        /// </summary>
        List<double> ShuttleValues = new List<double > () { 0.5, 1, 2, 4, 8, 16, 32 };

        /// <summary>
        /// Created lazily on the first drag of each element and reused; each one drives one kind of
        /// drag while the button is held.
        /// </summary>
        DispatcherTimer markInMoveTimer;
        DispatcherTimer markOutMoveTimer;
        DispatcherTimer timeCursorTimer;
        DispatcherTimer TrimThumbTimer;

        /// <summary>
        /// Distance from the grab point to the left edge of the dragged mark, so the mark keeps its
        /// offset from the pointer instead of jumping to it.
        /// </summary>
        double mouseDownDelta;
        double dragStartX;

        /// <summary>
        /// Tick intervals: the short one while the pointer is inside the viewport, the long one
        /// while it is outside and the bar auto-scrolls.
        /// </summary>
        internal const int SHORT_DRAG_TIME = 15;      // ms
        internal const int LONG_DRAG_TIME = 200;      // ms

        /// <summary>
        /// Smallest allowed distance between MarkIn and MarkOut; the mark drags clamp against it,
        /// and an exact match triggers the extra scroll in the mark ticks.
        /// </summary>
        private const long MIN_MARKIN_MARKOUT_INTERVAL = 1;  // frame
        /// <summary>
        /// Pointer-to-MarkIn offset captured when a trim-thumb drag starts, subtracted from each
        /// later pointer x.
        /// </summary>
        private double TrimThumbMouseDownDelta;
        /// <summary>
        /// Length of the marked range, fixed at the start of a thumb drag so the range moves
        /// without resizing.
        /// </summary>
        private long MarkWidth;
        /// <summary>
        /// Pointer x at thumb press; later positions are compared with it to decide which end of
        /// the range to scroll into view.
        /// </summary>
        private double TrimLeftBtnDownPos;
        /// <summary>
        /// Last pointer x handled by a tick, shared by the mark and thumb drags so a tick without
        /// movement does nothing; a thumb press resets it to 0.
        /// </summary>
        private double LastMousePos;

        /// <summary>
        /// Tick bar control redrawn by UpdateTimeBar; it is looked up by name once in the
        /// constructor.
        /// </summary>
        PreTrimTimeTickBar timebar;
        
        #endregion

        #region constructor
        /// <summary>
        /// Constructor, Event and UI items handler
        /// </summary>
        /// <remarks>
        /// Constructor
        /// 1. Suscribe to the event fired by PreTrimDlg
        /// 2. Event handler for user input to the PreTrimDlg
        /// </remarks>
        /// <param name="PreTrimUI">the pretrim UI</param>
        /// <param name="PreTrimModel">the pretrim presentation model</param>
        public PreTrimEventHelper(FrameworkElement PreTrimUI, PreTrimViewModel PreTrimModel)
        {
            // PreTrimUI must be a PreTrimDlg, because the cast below throws for any other element
            // type.
            if (null == PreTrimModel)
                throw new ArgumentNullException("PreTrimModel", "PreTrimModel is null, pls check it");

            PreTrim = (PreTrimDlg)PreTrimUI;
            PreTrimVM = PreTrimModel;
            PreTrim.ContentRendered += PreTrimUI_ContentRendered;
            PreTrim.KeyDown += new KeyEventHandler(PreTrim_KeyDown);
            PreTrim.MouseDown += new MouseButtonEventHandler(PreTrim_MouseDown);
            // The jog wheel is optional; its drag events are wired only when the named Thumb
            // exists.
            Thumb wheelThumb = PreTrim.FindName("WheelThumb") as Thumb;
            if (null != wheelThumb)
            {
                wheelThumb.DragStarted += WheelThumb_DragStarted;
                wheelThumb.DragDelta += WheelThumb_DragDelta;
                wheelThumb.DragCompleted += WheelThumb_DragCompleted;
            }

            timebar = PreTrim.FindName("TickCanvas") as PreTrimTimeTickBar;
        }

        /// <summary>
        /// Clicking anywhere in the dialog while a TextBox has keyboard focus moves focus to the OK
        /// button, so the TextBox loses focus; the click is then marked handled.
        /// </summary>
        void PreTrim_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = Keyboard.FocusedElement as TextBox;
            if (null != textBox)
            {
                Button okButton = PreTrim.FindName("OKButton") as Button;
                if (null != okButton)
                {
                    Keyboard.Focus(okButton);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Return inside a TextBox does the same focus move as a click, and is swallowed only when
        /// the OK button exists.
        /// </summary>
        void PreTrim_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox textBox = Keyboard.FocusedElement as TextBox;
                if (null != textBox)
                {
                    Button okButton = PreTrim.FindName("OKButton") as Button;
                    if (null != okButton)
                    {
                        Keyboard.Focus(okButton);
                        e.Handled = true;
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Forwards the window's first full render to the view model.
        /// </summary>
        private void PreTrimUI_ContentRendered(object sender, EventArgs e)
        {
            PreTrimVM.ContentRendered();
        }
 
        public void AttachUIEvent(FrameworkElement element)
        {
            // A ZoomBarValue of -1 sets up the zoom range before any handler runs. MinZoom is
            // log2(514 / (TotalFrameCount * 22)). For 1000 frames that is log2(514 / 22000) ≈
            // log2(0.0234) ≈ -5.42, and InitZoomRatio is then called.
            if (PreTrimVM.ZoomBarValue == -1)
            {
                double p = 514.0 / (PreTrimVM.TotalFrameCount * 22L);
                PreTrimVM.MinZoom = Math.Log(p, 2);
                PreTrimVM.InitZoomRatio();
            }

            // Each named element is optional; a missing name leaves its handlers unattached and is
            // not an error.
            TabControl tabControl = element.FindName("PreTrimTabControl") as TabControl;
            if (null != tabControl)
            {
                tabControl.SelectionChanged += new SelectionChangedEventHandler(Tabs_SelectionChanged);
            }

            // Scrolling the time bar container feeds view_ScrollChanged, which records the offset
            // and mirrors it to the waveform.
            ScrollViewer timebarContainer = element.FindName("TimeBarContainer") as ScrollViewer;
            if (null != timebarContainer)
            {
                timebarContainer.ScrollChanged += view_ScrollChanged;
            }

            UIElement uiTimeCursor = element.FindName("TimeCursor") as UIElement;
            if (null != uiTimeCursor)
            {
                uiTimeCursor.MouseMove += TimeCursorMouseMove;
                uiTimeCursor.MouseLeftButtonDown += timeCursor_MouseLeftButtonDown;
                uiTimeCursor.MouseLeftButtonUp += timeCursor_MouseLeftButtonUp;
            }

            // Only button down and up are attached to the marks; the movement itself is polled by
            // the timers those handlers start.
            UIElement uiMarkIn = element.FindName("MarkIn") as UIElement;
            UIElement uiMarkOut = element.FindName("MarkOut") as UIElement;
            if (null != uiMarkIn)
            {
                uiMarkIn.MouseLeftButtonDown += markIn_MouseLeftButtonDown;
                uiMarkIn.MouseLeftButtonUp += markIn_MouseLeftButtonUp;
            }
            if (null != uiMarkOut)
            {
                uiMarkOut.MouseLeftButtonDown += markOut_MouseLeftButtonDown;
                uiMarkOut.MouseLeftButtonUp += markOut_MouseLeftButtonUp;
            }

            UIElement uiThumb = element.FindName("TrimThumb") as UIElement;
            if (null != uiThumb)
            {
                uiThumb.MouseLeftButtonDown += TrimThumb_MouseLeftButtonDown;
                uiThumb.MouseLeftButtonUp += TrimThumb_MouseLeftButtonUp;
            }

            // Only button-up is handled on the tick grid, so a click moves the current time when
            // the button is released.
            UIElement uiTimeBar = element.FindName("TimeTickGrid") as UIElement;
            if (null != uiTimeBar)
            {
                uiTimeBar.MouseLeftButtonUp += TimeBar_MouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Stores the time bar's horizontal offset in the view model. For audio trims it scrolls
        /// the waveform viewer to the same offset so the wave stays aligned with the ticks.
        /// </summary>
        void view_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            PreTrimVM.TimebarOffset = e.HorizontalOffset;

            if (PreTrimVM.TrimedType == PreTrimType.Audio)
            {
                ScrollViewer WaveScrollViewer = PreTrim.FindName("AudioContentTrackScrollViewer") as ScrollViewer;
                if (null != WaveScrollViewer)
                {
                    WaveScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
                }
            }
        }

        /// <summary>
        /// Leaving the first tab previews the frame at the current time. In every case the view
        /// model announces that IsMakeSubClipBtnVisible may have changed, so bindings re-read it.
        /// </summary>
        void Tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl myControl = sender as TabControl;
            if (null != myControl)
            {
                if (myControl.SelectedIndex == 0)
                {
                    Button okButton = PreTrim.FindName("OKButton") as Button;
                }
                else
                {
                    PreTrimVM.PreviewFrame(PreTrimVM.CurrentTime);
                }
                PreTrimVM.DoPropertyChanged("IsMakeSubClipBtnVisible");
            }
        }

        /// <summary>
        /// Removes the handlers wired by AttachUIEvent for the timeline elements and those wired by
        /// the constructor. Removing with a new delegate works because delegates are equal when
        /// target and method match.
        /// </summary>
        public void DetachUIEvent(FrameworkElement element)
        {
            UIElement uiTimeCursor = element.FindName("TimeCursor") as UIElement;
            UIElement uiMarkIn = element.FindName("MarkIn") as UIElement;
            UIElement uiMarkOut = element.FindName("MarkOut") as UIElement;
            UIElement uiThumb = element.FindName("TrimThumb") as UIElement;

            if (null != uiTimeCursor)
            {
                uiTimeCursor.MouseMove -= TimeCursorMouseMove;
                uiTimeCursor.MouseLeftButtonDown -= timeCursor_MouseLeftButtonDown;
                uiTimeCursor.MouseLeftButtonUp -= timeCursor_MouseLeftButtonUp;
            }

            if (null != uiMarkIn)
            {
                uiMarkIn.MouseLeftButtonDown -= markIn_MouseLeftButtonDown;
                uiMarkIn.MouseLeftButtonUp -= markIn_MouseLeftButtonUp;
            }

            if (null != uiMarkOut)
            {
                uiMarkOut.MouseLeftButtonDown -= markOut_MouseLeftButtonDown;
                uiMarkOut.MouseLeftButtonUp -= markOut_MouseLeftButtonUp;
            }

            if (null != uiThumb)
            {
                uiThumb.MouseLeftButtonDown -= TrimThumb_MouseLeftButtonDown;
                uiThumb.MouseLeftButtonUp -= TrimThumb_MouseLeftButtonUp;
            }

            UIElement uiTimeBar = element.FindName("TimeTickGrid") as UIElement;
            if (null != uiTimeBar)
            {
                uiTimeBar.MouseLeftButtonUp -= TimeBar_MouseLeftButtonUp;
            }

            if (null != PreTrim)
            {
                PreTrim.ContentRendered -= PreTrimUI_ContentRendered;
                PreTrim.KeyDown -= new KeyEventHandler(PreTrim_KeyDown);
                PreTrim.MouseDown -= new MouseButtonEventHandler(PreTrim_MouseDown);
            }

            Thumb wheelThumb = PreTrim.FindName("WheelThumb") as Thumb;
            if (null != wheelThumb)
            {
                wheelThumb.DragStarted -= WheelThumb_DragStarted;
                wheelThumb.DragDelta -= WheelThumb_DragDelta;
                wheelThumb.DragCompleted -= WheelThumb_DragCompleted;
            }
        }

        #region Update Timebar
        /// <summary>
        /// Pushes a new zoom to the tick bar and invalidates it so the ticks are re-rendered at the
        /// new scale.
        /// </summary>
        public void UpdateTimeBar(double newvalue)
        {
            timebar.Zoom = newvalue;           
            timebar.InvalidateVisual();
        }
        #endregion

        #region Mouse LeftButtonUp Event
        /// <summary>
        /// A click on the tick grid jumps the current time to the clicked frame. For example, a
        /// click at x = 300 becomes the frame that PreTrimConstant maps 300 pixels to at the
        /// current zoom.
        /// </summary>
        private void TimeBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IInputElement LbtnUpArea = PreTrim.FindName("TimeTickGrid") as IInputElement;
            double posX = Mouse.GetPosition(LbtnUpArea).X;

            long markInFrameNum = PreTrimConstant.ConvertUIWidthToTime(PreTrimVM.Zoom, posX);

            // Playback is paused first, so the new current time is not overtaken by a running
            // player.
            if (PreTrimVM.PlaybackState != Common.PlaybackState.Stopped)
            {
                PreTrimVM.Pause();
            }
            PreTrimVM.CurrentTime = markInFrameNum;
        }
        #endregion

        #region markin
        /// <summary>
        /// Starts a mark-in drag. It needs the content container for coordinates and succeeds only
        /// if the pointer can be captured; otherwise nothing is started and the event stays
        /// unhandled.
        /// </summary>
        private void markIn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IInputElement DownArea = PreTrim.FindName("TimeBarContentContainer") as IInputElement;
            if (null == DownArea)
            {
                return;
            }

            if (!Mouse.Capture(sender as IInputElement))
            {
                return;
            }

            dragStartX = Mouse.GetPosition(DownArea).X;

            // For example, MarkIn drawn at x = 400 and a grab at x = 412 gives a delta of 12, so
            // later pointer positions minus 12 keep the mark under the same spot.
            mouseDownDelta = Mouse.GetPosition(DownArea).X -
                TimeLineConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.MarkIn);

            if (null == markInMoveTimer)
            {
                markInMoveTimer = new DispatcherTimer();
                markInMoveTimer.Interval = TimeSpan.FromMilliseconds(SHORT_DRAG_TIME);
                markInMoveTimer.Tick += new EventHandler(markInMoveTimer_Tick);
            }
            markInMoveTimer.Start();

            // Playback is paused so the drag previews marks instead of competing with the player.
            PreTrimVM.Pause();
            e.Handled = true;
        }

        /// <summary>
        /// Ends a mark-in drag and previews the current time again, because the drag previewed the
        /// mark frame instead.
        /// </summary>
        private void markIn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);

            if (null != markInMoveTimer)
            {
                markInMoveTimer.Stop();
            }

            if (null != PreTrimVM)
            {
                PreTrimVM.PreviewFrame(PreTrimVM.CurrentTime);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Runs every SHORT_DRAG_TIME ms during a mark-in drag. A released button (for example,
        /// released without a mouse-up reaching the mark) or a lost capture stops the timer, so a
        /// stale drag never keeps moving the mark.
        /// </summary>
        private void markInMoveTimer_Tick(object sender, EventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.Capture(null);

                if (null != markInMoveTimer)
                {
                    markInMoveTimer.Stop();
                }
                return;
            }

            IInputElement MoveingArea = PreTrim.FindName("TimeTickGrid") as IInputElement;
            UIElement markIn = PreTrim.FindName("MarkIn") as UIElement;
            if (null == MoveingArea || (null == markIn))
            {
                return;
            }

            /*if markin is out of capture*/
            if (!markIn.IsMouseCaptured)
            {
                if (null != markInMoveTimer)
                {
                    markInMoveTimer.Stop();
                }
                return;
            }

           // The tick is skipped when the pointer is at its press position or where the previous
           // tick left it, so an idle pointer causes no writes or previews.
           double posX = Mouse.GetPosition(MoveingArea).X;

            /*when no move, just return*/
            if (Common.DoubleUtilities.AreClose(dragStartX, posX) || Common.DoubleUtilities.AreClose(LastMousePos, posX))
            {
                return;
            }

            LastMousePos = posX;

            // The returned width is not used in this path; SetMarkInPosition reads the width again
            // itself.
            GetTimebarWidth();

            double requiredPositionX = 0;

            // Target left edge of the mark: pointer minus the grab offset.
            requiredPositionX = posX - mouseDownDelta;

            double actRequiredX = 0;
            // When the marks are one frame apart, the view is first scrolled to where the pointer
            // sits relative to the mark. This keeps the pointer's region visible even though
            // MarkIn cannot move right.
            double diff = posX - TimeLineConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.MarkIn);

            if (PreTrimVM.MarkOut - PreTrimVM.MarkIn == MIN_MARKIN_MARKOUT_INTERVAL)
            {
                actRequiredX = TimeLineConstant.GetRoundUIWidthFromUIWidth(PreTrimVM.Zoom, requiredPositionX + diff);
                ScrollTimelineHorizontal(actRequiredX);
            }                 

            SetMarkInPosition(requiredPositionX);
            
        }

        /// <summary>
        /// Clamps x to the range 0 up to the x of MarkOut minus one frame, rounds it to a frame
        /// boundary, scrolls it into view, then sets MarkIn and previews that frame. For example,
        /// with MarkOut at frame 50, any x beyond the x of frame 49 becomes the x of frame 49.
        /// </summary>
        private bool SetMarkInPosition(double posX)
        {
            GetTimebarWidth();
            double MaxMarkInPosX = TimeLineConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.MarkOut - MIN_MARKIN_MARKOUT_INTERVAL);

            if (posX > MaxMarkInPosX)
            {
                posX = MaxMarkInPosX;
            }

            // The upper clamp runs before the lower one. If MarkOut were frame 0 the maximum would
            // be negative, and this line would still lift x to 0.
            posX = posX < 0 ? 0 : posX;

            double actRequiredX = TimeLineConstant.GetRoundUIWidthFromUIWidth(PreTrimVM.Zoom, posX);

            ScrollTimelineHorizontal(actRequiredX);

            if (null != PreTrimVM)
            {
                // MarkIn is converted from the clamped x, not from the rounded actRequiredX; the
                // rounded value is used only for scrolling.
                PreTrimVM.MarkIn = TimeLineConstant.ConvertUIWidthToTime(PreTrimVM.Zoom, posX);
                PreTrimVM.PreviewFrame(PreTrimVM.MarkIn);
            }
            return true;
        }
        #endregion

        #region markout
        /// <summary>
        /// Starts a mark-out drag just like mark-in, but measures the grab offset from MarkOut's x
        /// using PreTrimConstant's conversion.
        /// </summary>
        private void markOut_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IInputElement DownArea = PreTrim.FindName("TimeBarContentContainer") as IInputElement;
            if (null == DownArea)
            {
                return;
            }

            if (!Mouse.Capture(sender as IInputElement))
            {
                return;
            }

            dragStartX = Mouse.GetPosition(DownArea).X;

            mouseDownDelta = dragStartX -
                PreTrimConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.MarkOut);

            if (null == markOutMoveTimer)
            {
                markOutMoveTimer = new DispatcherTimer();
                markOutMoveTimer.Interval = TimeSpan.FromMilliseconds(SHORT_DRAG_TIME);
                markOutMoveTimer.Tick += new EventHandler(markOutMoveTimer_Tick);
            }
            markOutMoveTimer.Start();

            PreTrimVM.Pause();
            e.Handled = true;
        }

        /// <summary>
        /// Ends a mark-out drag and previews the current time again instead of the MarkOut frame
        /// shown while dragging.
        /// </summary>
        private void markOut_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);

            if (null != markOutMoveTimer)
            {
                markOutMoveTimer.Stop();
            }

            if (null != PreTrimVM)
            {
                PreTrimVM.PreviewFrame(PreTrimVM.CurrentTime);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Mark-out counterpart of the mark-in tick. It clamps the target between one frame past
        /// MarkIn and the content width before handing it to SetMarkOutPosition, and it also adapts
        /// the timer interval.
        /// </summary>
        private void markOutMoveTimer_Tick(object sender, EventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.Capture(null);

                if (null != markOutMoveTimer)
                {
                    markOutMoveTimer.Stop();
                }
                return;
            }

            IInputElement MoveingArea = PreTrim.FindName("TimeTickGrid") as IInputElement;
            UIElement markOut = PreTrim.FindName("MarkOut") as UIElement;
            if (null == MoveingArea || (null == markOut))
            {
                return;
            }

            /*if markout is out of capture*/
            if (!markOut.IsMouseCaptured)
            {
                if (null != markOutMoveTimer)
                {
                    markOutMoveTimer.Stop();
                }
                return;
            }

            double posX = Mouse.GetPosition(MoveingArea).X;

            /*when no move, just return*/
            if (Common.DoubleUtilities.AreClose(dragStartX, posX) || Common.DoubleUtilities.AreClose(LastMousePos, posX))
            {
                return;
            }

            LastMousePos = posX;

            double tempTimeBarWidth = GetTimebarWidth();

            double requiredPositionX = posX - mouseDownDelta;
            double MinMarkOutPosX = PreTrimConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.MarkIn + MIN_MARKIN_MARKOUT_INTERVAL);
            double MaxMarkOutPosX = tempTimeBarWidth;

            // The clamp keeps MarkOut at least MIN_MARKIN_MARKOUT_INTERVAL after MarkIn. For
            // example, MarkIn at frame 20 stops MarkOut at the x of frame 21 however far left the
            // pointer goes.
            if (requiredPositionX < MinMarkOutPosX)
            {
                requiredPositionX = MinMarkOutPosX;
            }
            else if (requiredPositionX > MaxMarkOutPosX)
            {
                requiredPositionX = MaxMarkOutPosX;
            }

            double actRequiredX = 0;
            double diff = posX - PreTrimConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.MarkOut);

            // At the minimum gap the view is scrolled toward the pointer's side, since the mark
            // itself stays pinned.
            if (PreTrimVM.MarkOut - PreTrimVM.MarkIn == MIN_MARKIN_MARKOUT_INTERVAL)
            {
                actRequiredX = TimeLineConstant.GetRoundUIWidthFromUIWidth(PreTrimVM.Zoom, requiredPositionX + diff);
                ScrollTimelineHorizontal(actRequiredX);
            }

            SetMarkOutPosition(requiredPositionX);
            // Slows the timer while the pointer is outside the viewport, so auto-scrolling beyond
            // the edge advances at a steadier pace.
            SelectTimerInterval(markOutMoveTimer);
        }

        /// <summary>
        /// Rejects x outside one frame past MarkIn up to the content width by returning false
        /// without changing anything; otherwise it scrolls to the rounded x, sets MarkOut and
        /// previews it. The tick clamps first, so drags normally pass this check.
        /// </summary>
        private bool SetMarkOutPosition(double posX)
        {
            double maxTimelinePosX = GetTimebarWidth();
            double MinMarkOutPosX = PreTrimConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.MarkIn + MIN_MARKIN_MARKOUT_INTERVAL);


            if (posX < MinMarkOutPosX || posX > maxTimelinePosX)
            {
                return false;
            }

            double actRequiredX = TimeLineConstant.GetRoundUIWidthFromUIWidth(PreTrimVM.Zoom, posX);
            ScrollTimelineHorizontal(actRequiredX);

            if (null != PreTrimVM)
            {
                PreTrimVM.MarkOut = PreTrimConstant.ConvertUIWidthToTime(PreTrimVM.Zoom, posX);
                PreTrimVM.PreviewFrame(PreTrimVM.MarkOut);
            }
            return true;
        }
        #endregion

        #region thumb
        /// <summary>
        /// the handler for the thumb mouse down event
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the event arg</param>
        private void TrimThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts moving the whole marked range. The move is tracked in the virtual marks, and
            // MarkIn and MarkOut stay unchanged until release.
            Grid DownArea = PreTrim.FindName("TimeBarContentContainer") as Grid;
            if (null == DownArea)
            {
                return;
            }

            if (!Mouse.Capture(sender as IInputElement))
            {
                return;
            }

            // The range length is frozen here; every tick keeps VirtualMarkOut - VirtualMarkIn
            // equal to it.
            MarkWidth = PreTrimVM.MarkOut - PreTrimVM.MarkIn;
            PreTrimVM.IsVirtualMarkRegionEnabled = true;
            PreTrimVM.SeparateDisplayArea = true;
            // Resetting the shared last position means the first tick is processed unless the
            // pointer sits exactly at x = 0.
            LastMousePos = 0;

            TrimLeftBtnDownPos = Mouse.GetPosition(DownArea).X;

            // For example, a press at x = 500 with MarkIn drawn at x = 460 stores 40, so a tick at
            // x = 520 requests a new MarkIn at x = 480.
            TrimThumbMouseDownDelta = TrimLeftBtnDownPos - PreTrimConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom,
                PreTrimVM.MarkIn);

            if (null == TrimThumbTimer)
            {
                TrimThumbTimer = new DispatcherTimer();
                TrimThumbTimer.Interval = TimeSpan.FromMilliseconds(SHORT_DRAG_TIME);
                TrimThumbTimer.Tick += new EventHandler(TrimThumbTimer_Tick);
            }
            TrimThumbTimer.Start();

            PreTrimVM.Pause();
            e.Handled = true;
        }

        /// <summary>
        /// the handler for the thumb timer tick event
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the event arg</param>
        private void TrimThumbTimer_Tick(object sender, EventArgs e)
        {
            // As in the mark ticks, a released button stops the drag. A lost capture only skips
            // the tick here, and the timer keeps running until the button is released.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.Capture(null);

                if (null != TrimThumbTimer)
                {
                    TrimThumbTimer.Stop();
                }
                return;
            }

            Grid MoveingArea = PreTrim.FindName("TimeTickGrid") as Grid;
            UIElement thumb = PreTrim.FindName("TrimThumb") as UIElement;
            if (null == MoveingArea || (null == thumb))
            {
                return;
            }

            /*if thumb is out of capture, get back*/
            if (!thumb.IsMouseCaptured)
            {
                return;
            }

            double curLeft = 0;
            Point ptCurrent = Mouse.GetPosition(MoveingArea);
            curLeft = ptCurrent.X;

            /*when no move, just return*/
            if (Common.DoubleUtilities.AreClose(LastMousePos, curLeft))
            {
                return;
            }

            // The preview is refreshed before and after the move, so it reflects both the old and
            // the newly written virtual marks.
            LastMousePos = curLeft;
            UpdateTrimItemPreview();
            // Second pointer read; in a sub-tick interval it can differ slightly from curLeft.
            MoveTrimThumb(Mouse.GetPosition(MoveingArea).X - TrimThumbMouseDownDelta);
            SelectTimerInterval(TrimThumbTimer);
        }

        /// <summary>
        /// the handler for the thumb mouse left up
        /// </summary>
        /// <param name="sender">the event sender</param>
        /// <param name="e">the event arg</param>
        private void TrimThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Commits the dragged range by copying the virtual marks into MarkOut and MarkIn,
            // turns the virtual-region display off and previews the current time.
            Mouse.Capture(null);

            if (null != TrimThumbTimer)
            {
                TrimThumbTimer.Stop();
            }

            if (null != PreTrimVM)
            {
                PreTrimVM.IsVirtualMarkRegionEnabled = false;
                PreTrimVM.SeparateDisplayArea = false;
                PreTrimVM.MarkOut = PreTrimVM.VirtualMarkOut;
                PreTrimVM.MarkIn = PreTrimVM.VirtualMarkIn;
                PreTrimVM.PreviewFrame(PreTrimVM.CurrentTime);
            }
            e.Handled = true;
        }

        /// <summary>
        /// the handler for dragging the trim thumb
        /// </summary>
        /// <param name="requiredPositionX">the required position</param>
        private void MoveTrimThumb(double requiredPositionX)
        {
            // Clamps the requested MarkIn x to the range 0 to the content width, rounds it to a
            // frame, and moves the virtual range there unless nothing changed or the range would
            // end past TotalFrameCount.
            Grid MoveingArea = PreTrim.FindName("TimeTickGrid") as Grid;

            double maxX = GetTimebarWidth();

            // check the required Position
            if (requiredPositionX < 0)
            {
                requiredPositionX = 0;
            }
            else if (requiredPositionX > maxX)
            {
                requiredPositionX = maxX;
            }

            double actRequiredX = TimeLineConstant.GetRoundUIWidthFromUIWidth(PreTrimVM.Zoom, requiredPositionX);

            // Example: MarkIn 100 and MarkOut 160 give MarkWidth 60; a target at frame 150
            // proposes 150 to 210. With TotalFrameCount 200 the proposal is dropped and the
            // virtual range stays where it was.
            long newVMarkIn = PreTrimConstant.ConvertUIWidthToTime(PreTrimVM.Zoom, actRequiredX);
            long newVMarkOut = newVMarkIn + MarkWidth;
            if ((PreTrimVM.VirtualMarkIn == newVMarkIn && PreTrimVM.VirtualMarkOut == newVMarkOut)
                || (((newVMarkOut - newVMarkIn) < MarkWidth) || (newVMarkOut > PreTrimVM.TotalFrameCount)))
            {
                return;
            }

            PreTrimVM.VirtualMarkIn = newVMarkIn;
            PreTrimVM.VirtualMarkOut = newVMarkOut;

            // A pointer at or right of its press position scrolls VirtualMarkOut into view, and a
            // pointer left of it scrolls VirtualMarkIn into view, so the leading edge of the drag
            // stays visible.
            double toOffsetX = 0;
            double posX = Mouse.GetPosition(MoveingArea).X;
            if (TrimLeftBtnDownPos - posX <= 0.001)
            {
                toOffsetX = PreTrimConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.VirtualMarkOut);
            }
            else if (TrimLeftBtnDownPos - posX > 1e-05)
            {
                toOffsetX = PreTrimConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.VirtualMarkIn);
            }

            ScrollTimelineHorizontal(toOffsetX);
            UpdateTrimItemPreview();
        }

        /// <summary>
        /// Asks the view model to refresh the preview for the range being dragged; it does nothing
        /// without a view model.
        /// </summary>
        private void UpdateTrimItemPreview()
        {
            if (null != PreTrimVM)
            {
                PreTrimVM.PreTrimItemPreview();
            }
        }
        #endregion

        #region carrent time
        /// <summary>
        /// Attached to the time cursor but empty; dragging the cursor is driven by timeCursorTimer
        /// instead.
        /// </summary>
        private void TimeCursorMouseMove(object sender, MouseEventArgs e)
        {
        }
        #endregion

        #region Timecursor
        /// <summary>
        /// the handler for the time cursor left mouse down
        /// </summary>
        /// <param name="sender">the envent sender</param>
        /// <param name="e">the mouse button event</param>
        private void timeCursor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a time-cursor drag. Unlike the mark drags it neither checks the capture
            // result nor pauses playback here; MoveTimeCursor pauses on each move.
            Grid parent = PreTrim.FindName("TimeBarContentContainer") as Grid;
            if (null == parent)
            {
                return;
            }

            Mouse.Capture(sender as IInputElement);

            if (null == timeCursorTimer)
            {
                timeCursorTimer = new DispatcherTimer();
                timeCursorTimer.Interval = TimeSpan.FromMilliseconds(SHORT_DRAG_TIME);
                timeCursorTimer.Tick += new EventHandler(timeCursorTimer_Tick);
            }
            timeCursorTimer.Start();

            e.Handled = true;
        }

        /// <summary>
        /// the handler for the time cursor timer tick
        /// </summary>
        /// <param name="sender">the envent sender</param>
        /// <param name="e">the event arg</param>
        private void timeCursorTimer_Tick(object sender, EventArgs e)
        {
            // Each tick moves the cursor to the pointer until the button is released. A lost
            // capture skips the tick but leaves the timer running.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.Capture(null);

                if (null != timeCursorTimer)
                {
                    timeCursorTimer.Stop();
                }
                return;
            }

            Grid MoveingArea = PreTrim.FindName("TimeTickGrid") as Grid;
            UIElement timeCursor = PreTrim.FindName("TimeCursor") as UIElement;
            if (null == MoveingArea || (null == timeCursor))
            {
                return;
            }

            /*if time cursor is out of capture*/
            if (!timeCursor.IsMouseCaptured)
            {
                return;
            }

            MoveTimeCursor(Mouse.GetPosition(MoveingArea).X);
            SelectTimerInterval(timeCursorTimer);
        }

        /// <summary>
        /// Picks the tick rate from the pointer's position relative to the time bar viewport:
        /// LONG_DRAG_TIME when x is left of 0 or right of the viewport width, SHORT_DRAG_TIME
        /// otherwise.
        /// </summary>
        internal void SelectTimerInterval(DispatcherTimer timer)
        {
            ScrollViewer timebarContainer = this.PreTrim.FindName("TimeBarContainer") as ScrollViewer;
            if (null == timebarContainer)
            {
                return;
            }

            double mousePosX = Mouse.GetPosition(timebarContainer).X;
            if (mousePosX > timebarContainer.ViewportWidth || mousePosX < 0)
            {
                timer.Interval = TimeSpan.FromMilliseconds(LONG_DRAG_TIME);
                return;
            }
            
            timer.Interval = TimeSpan.FromMilliseconds(SHORT_DRAG_TIME);
        }

        /// <summary>
        /// the handler for moving the time cursor
        /// </summary>
        /// <param name="requiredPositionX">the required position</param>
        internal void MoveTimeCursor(double requiredPositionX)
        {
            // Clamps x to the range 0 to the content width, rounds it to a frame boundary, scrolls
            // that point into view, pauses unless stopped, and sets the current time to the frame
            // at that x.
            double maxX = GetTimebarWidth();

            // check the required Position
            if (requiredPositionX < 0)
            {
                requiredPositionX = 0;
            }
            else if (requiredPositionX > maxX)
            {
                requiredPositionX = maxX;
            }

            // align to the leftboundary of timeline
            double actRequiredX = TimeLineConstant.GetRoundUIWidthFromUIWidth(PreTrimVM.Zoom, requiredPositionX);
            ScrollTimelineHorizontal(actRequiredX);

            long markInFrameNum = PreTrimConstant.ConvertUIWidthToTime(PreTrimVM.Zoom, actRequiredX);

            if (PreTrimVM.PlaybackState != Common.PlaybackState.Stopped)
            {
                PreTrimVM.Pause();
            }
            PreTrimVM.CurrentTime = markInFrameNum;
        }

        /// <summary>
        /// the handler for to assure current time is visible
        /// </summary>
        /// <param name="positionX">the time cursor position</param>
        internal void ScrollTimelineHorizontal(double positionX)
        {
            // Scrolls the least amount that brings x into the viewport. Example: offset 200,
            // viewport 500, x = 800 gives offset 300 (x at the right edge); x = 150 gives offset
            // 150 (x at the left edge); x in 200..700 does not scroll.
            ScrollViewer sliderContainer = PreTrim.FindName("TimeBarContainer") as ScrollViewer;

            if (null == sliderContainer)
            {
                return;
            }

            if (positionX >= sliderContainer.HorizontalOffset && positionX <= sliderContainer.HorizontalOffset + sliderContainer.ViewportWidth)
            {
                return;
            }

            if (positionX < sliderContainer.HorizontalOffset)
            {
                sliderContainer.ScrollToHorizontalOffset(positionX);
            }
            else
            {
                double offset = positionX - sliderContainer.ViewportWidth;
                sliderContainer.ScrollToHorizontalOffset(offset);
            }
        }

        private void timeCursor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);

            if (null != timeCursorTimer)
            {
                timeCursorTimer.Stop();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Width of the scrollable content; the drags use it as the largest allowed x. The named
        /// container must exist, or reading ActualWidth throws.
        /// </summary>
        public double GetTimebarWidth()
        {
            FrameworkElement container = (FrameworkElement)PreTrim.FindName("TimeBarContentContainer");
            return container.ActualWidth;
        }

        /// <summary>
        /// Centres the current time in the viewport by handing ScrollTimelineHorizontal a point
        /// that lies outside the view by exactly the distance to the middle.
        /// </summary>
        internal void ScrollKeepHorizontalMiddle()
        {
            if (null == this.PreTrim)
            {
                return;
            }

            ScrollViewer sliderContainer = PreTrim.FindName("TimeBarContainer") as ScrollViewer;
            double curPosX = PreTrimConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.CurrentTime);

            double tmpHorizontalOffset = sliderContainer.HorizontalOffset;
            double tmpHorizontalViewPortWidth = sliderContainer.ViewportWidth;
            double originalHorizontalMiddlePoint = tmpHorizontalOffset + tmpHorizontalViewPortWidth / 2;

            // Example: offset 200, viewport 500, middle 450, cursor at 900 gives diff 450. The
            // call receives 1150, which is past the right edge, so the offset becomes 1150 - 500 =
            // 650 and the new middle is 900. A negative diff passes offset + diff, which is left
            // of the view, and scrolls directly there.
            double diff = curPosX - originalHorizontalMiddlePoint;
            if (diff >= 0)
            {
                ScrollTimelineHorizontal(tmpHorizontalOffset + tmpHorizontalViewPortWidth + diff);
            }
            else
            {
                ScrollTimelineHorizontal(tmpHorizontalOffset + diff);
            }
        }

        /// <summary>
        /// Re-centres only when the current time's x lies outside the range from
        /// ContentHorizontalOffset to one viewport width beyond it; a visible cursor leaves the
        /// scroll alone.
        /// </summary>
        internal void ScrollKeepTimeCursorVisible()
        {
            if (null == this.PreTrim)
            {
                return;
            }

            ScrollViewer sliderContainer = PreTrim.FindName("TimeBarContainer") as ScrollViewer;
            double curPosX = TimeLineConstant.ConvertTimeToUIWidth(PreTrimVM.Zoom, PreTrimVM.CurrentTime);

            double tmpHorizontalOffset = sliderContainer.ContentHorizontalOffset;
            double tmpHorizontalViewPortWidth = sliderContainer.ViewportWidth;
            double rightBoundary = tmpHorizontalOffset + tmpHorizontalViewPortWidth;

            if (curPosX < tmpHorizontalOffset || curPosX > rightBoundary)
            {
                this.ScrollKeepHorizontalMiddle();
            }
        }
        #endregion

        /// <summary>
        /// Scroll the timebar (not trigger the ScrollChanged event)
        /// </summary>
        /// <param name="ScrollOffset">The Scroll offset</param>
        public void ScrollTimebarHorizontal(double ScrollOffset)
        {
            // Scrolls relative to the current offset; a negative ScrollOffset scrolls left.
            ScrollViewer timebarContainer = PreTrim.FindName("TimeBarContainer") as ScrollViewer;
            if (null != timebarContainer)
            {
                double CurOffset = timebarContainer.HorizontalOffset;
                timebarContainer.ScrollToHorizontalOffset(CurOffset + ScrollOffset);
            }
        }

        /// <summary>
        /// Relative scroll of the audio waveform viewer, with the same sign convention as
        /// ScrollTimebarHorizontal.
        /// </summary>
        public void ScrollWaveFormView(double ScrollOffset)
        {
            ScrollViewer WaveScrollViewer = PreTrim.FindName("AudioContentTrackScrollViewer") as ScrollViewer;
            if (null != WaveScrollViewer)
            {
                double CurOffset = WaveScrollViewer.HorizontalOffset;
                WaveScrollViewer.ScrollToHorizontalOffset(CurOffset + ScrollOffset);
            }
        }

        /// <summary>
        /// Jog wheel drag. Inside the wheel's width it steps frame by frame from StartWheelValue;
        /// beyond either end it shuttles at a speed that grows with the distance past the edge.
        /// </summary>
        private void WheelThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            WheelThumb myThumb = sender as WheelThumb;
            if (null != myThumb)
            {
                double posX = Mouse.GetPosition(myThumb).X;

                if( (posX >= 0) && (posX <= myThumb.ActualWidth) )
                {
                    // Pixels are converted to whole frames. For example, a change of 23 px with
                    // SmallChangePixel 5 rounds 4.6 to 5 frames.
                    long MoveToNextFrameNum = Convert.ToInt32(Math.Round(e.HorizontalChange / myThumb.SmallChangePixel));

                    // Coming back from shuttling, the base is rebased so the current offset maps
                    // to the current time. For example, CurrentTime 100 with offset 7 gives base
                    // 93, and a following offset of 9 targets frame 102.
                    if (IsShuttled)
                    {
                        StartWheelValue = PreTrimVM.CurrentTime - MoveToNextFrameNum;
                        IsShuttled = false;
                    }

                    long newTime = StartWheelValue + MoveToNextFrameNum;
                    // Seeks only to a target from 0 to TotalFrameCount that differs from the
                    // current time, and moves the wheel graphic only when a seek is issued.
                    // PreTrimSeek takes a relative frame count.
                    if ((newTime >= 0) && (newTime <= PreTrimVM.TotalFrameCount) 
                        && (newTime != PreTrimVM.CurrentTime))
                    {
                        PreTrimVM.PreTrimSeek(newTime - PreTrimVM.CurrentTime);
                        myThumb.Move(MoveToNextFrameNum);
                    }
                }
                else
                {
                    IsShuttled = true;

                    double Diff = 0.0;
                    if (posX < 0)
                    {
                        Diff = posX;
                    }
                    else
                    {
                        Diff = posX - myThumb.ActualWidth;
                    }

                    // Example: pointer 130 px left of the wheel with LargeChangePixel 50 gives
                    // index floor(2.6) = 2, so factor 2 × -1 = -2. Any distance of 300 px or more
                    // clamps to index 6 and ±32.
                    int Sign = (Diff < 0) ? -1 : 1;
                    int Index = Convert.ToInt32(Math.Floor(Math.Abs(Diff) / myThumb.LargeChangePixel));
                    Index = Math.Min(Index, ShuttleValues.Count - 1);
                    double Factor = ShuttleValues[Index] * Sign;
                    PreTrimVM.Shuttle(Factor);
                }
            }
        }

        /// <summary>
        /// Captures the pointer so the drag keeps reporting outside the wheel, pauses a running
        /// player, and records the current time as the step base.
        /// </summary>
        private void WheelThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            Mouse.Capture((FrameworkElement)sender);

            if (PreTrimVM.PlaybackState == Common.PlaybackState.Running)
            {
                PreTrimVM.Pause();
            }
            StartWheelValue = PreTrimVM.CurrentTime;
        }

        /// <summary>
        /// Releases capture and ends any shuttle in the view model. Clearing the flag means the
        /// next drag starts in step mode from DragStarted's base.
        /// </summary>
        private void WheelThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Mouse.Capture(null);
            PreTrimVM.FinishShuttle();
            IsShuttled = false;
        }

        /// <summary>
        /// Reports whether the time bar can scroll further in the given direction; without the
        /// container neither direction can scroll.
        /// </summary>
        public bool IsCanScroll(bool bIsToLeft)
        {
            ScrollViewer timebarContainer = PreTrim.FindName("TimeBarContainer") as ScrollViewer;
            if (null != timebarContainer)
            {
                if (bIsToLeft)
                {
                    return timebarContainer.HorizontalOffset > 0;
                }
                else
                {
                    // This compares the right edge of the viewport against the content extent.
                    return timebarContainer.HorizontalOffset + timebarContainer.ViewportWidth < timebarContainer.ExtentWidth;
                }
            }
            return false;
        }

        /// <summary>
        /// True while the last jog-wheel delta was beyond the wheel's edge.
        /// </summary>
        public bool IsWheelThumbShuttling
        {
            get { return IsShuttled; }
        }


        /// <summary>
        /// While shuttling, moves the wheel graphic one step per time change, against the direction
        /// of time: a later NewTime gives -1, and an equal or earlier one gives +1.
        /// </summary>
        public void ScrollWheelThumb(long NewTime, long OldTime)
        {
            if (IsShuttled)
            {
                WheelThumb wheelThumb = PreTrim.FindName("WheelThumb") as WheelThumb;

                if (null != wheelThumb)
                {
                    wheelThumb.Move((NewTime - OldTime) > 0 ? -1 : 1);
                }
            }
        }
    }
}
