/*
 * Routes mouse, wheel, scroll, drag and value-editor events from named elements of the easy-mode
 * view to EasyModeViewModel, which then zooms, scrolls, sets the current time and selects items.
 * AttachUIEvent and DetachUIEvent look up the same named elements and add or remove the same
 * handlers. Both also cache the "EasyMode_MainGrid" child, which several handlers later search by
 * name. Pressing on the time cursor captures the mouse and starts a timer; each tick reads the
 * pointer, scrolls the board and sets the current time until the button is released. A second
 * timer restores the arrow cursor half a second after ForceForbiddenCursor shows the prohibition
 * cursor.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;
using SelleVan.Common;
using SelleVan.EditingUI;
using System.Windows.Interop;

namespace SelleVan.EasyMode
{
    public class EasyModeEventHelper : IEventHelper
    {
        EasyModeViewModel easyModeVM = null;
        FrameworkElement easyModeView = null;

        /// <summary>
        /// Set lazily by the first AttachUIEvent or DetachUIEvent call with a non-null element.
        /// Several handlers call FindName on it without a null check, so it must be found before
        /// the time cursor, time bar or zoom events fire.
        /// </summary>
        FrameworkElement EasyModeBoardContainer = null;

        /// <summary>
        /// Horizontal gap, in time bar coordinates, between the pointer and the cursor's time
        /// position at mouse-down. Each drag tick subtracts it so the cursor keeps its grab point:
        /// with the pointer at 130 and the cursor at 120, the gap is 10, so moving the pointer to
        /// 200 places the cursor at 190.
        /// </summary>
        private double _mouseDownDelta = 0.0;

        private DispatcherTimer _timeCursorTimer = null;
        private DispatcherTimer _cursorTimer = null;

        /// <summary>
        /// Drag tick intervals in milliseconds. The short one applies while the pointer is inside
        /// the time bar viewport. The long one applies outside it, which slows the scrolling steps
        /// past the edges.
        /// </summary>
        private const int SHORT_DRAG_TIME = 15;
        private const int LONG_DRAG_TIME = 200;

        /// <summary>
        /// Last horizontal offset reported by the content scroll viewer.
        /// </summary>
        private double _horizontaloffset = 0;

        public EasyModeEventHelper(FrameworkElement easyModeUI, EasyModeViewModel easyModeViewModel)
        {
            easyModeView = easyModeUI;
            easyModeVM = easyModeViewModel;

            // Created once here with a fixed half-second interval. It is started only by
            // ForceForbiddenCursor and stops itself on its first tick.
            _cursorTimer = new DispatcherTimer();
            _cursorTimer.Interval = TimeSpan.FromSeconds(0.5);
            _cursorTimer.Tick += _cursorTimer_Tick;
        }

        #region IEventHelper Members

        /// <summary>
        /// Every lookup is null-checked, so a missing element just gets no handlers. Each call adds
        /// another subscription, so pair every call with one DetachUIEvent call on the same
        /// element.
        /// </summary>
        public void AttachUIEvent(FrameworkElement element)
        {
            //can't find it in constructor.
            if (element != null)
            {
                if (EasyModeBoardContainer == null)
                {
                    EasyModeBoardContainer = FrameworkElementExtension.FindChildByName(element, "EasyMode_MainGrid");
                }
                var control = element.FindName("TimeCursor") as UIElement;
                if (control != null)
                {
                    control.MouseLeftButtonDown += new MouseButtonEventHandler(timeCursor_MouseLeftButtonDown);
                    control.MouseLeftButtonUp += new MouseButtonEventHandler(timeCursor_MouseLeftButtonUp);
                }
                var viewer = element.FindName("EasyModeContentScrollViewer") as ScrollViewer;
                if (viewer != null)
                {
                    viewer.ScrollChanged += new ScrollChangedEventHandler(trackScrollViewer_ScrollChanged);
                    viewer.PreviewMouseWheel += new MouseWheelEventHandler(EasyModeContainer_PreviewMouseWheel);
                    // The zoom slider's thumb is searched for by name inside the scroll viewer, so
                    // the drag handlers attach only if that thumb exists there.
                    var zoomSlider = (viewer as FrameworkElement).FindChildByName("SliderThumb") as Thumb;
                    if (zoomSlider != null)
                    {
                        zoomSlider.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(zoomSliderThumb_DragStarted);
                        zoomSlider.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(zoomSliderThumb_DragCompleted);
                    }
                }

                var timeBarGrid = element.FindName("TimebarGrid") as UIElement;
                if (timeBarGrid != null)
                {
                    timeBarGrid.MouseLeftButtonDown += new MouseButtonEventHandler(timebarGrid_MouseLeftButtonDown);
                }
                // The cast passes null through when no element has this name, so the null check
                // still covers that case.
                var timeEditor = (ValueEditor)element.FindName("TimeDisplayer");
                if (timeEditor != null)
                {
                    timeEditor.ValueDragStarted += new RoutedEventHandler(TimeDisplayerDragStarted);
                    timeEditor.ValueDragCompleted += new RoutedEventHandler(TimeDisplayerDragCompleted);
                    timeEditor.ValueTextInput += new RoutedEventHandler(TimeDisplayerTextInput);
                    timeEditor.ValueEditStart += new RoutedEventHandler(TimeDisplayerValueEditStart);
                }
            }
        }



        /// <summary>
        /// Removing a freshly built delegate works because delegates compare equal when they share
        /// the same target and method, which matches what AttachUIEvent added.
        /// </summary>
        public void DetachUIEvent(FrameworkElement element)
        {
            //can't find it in constructor.
            if (element != null)
            {
                if (EasyModeBoardContainer == null)
                {
                    EasyModeBoardContainer = FrameworkElementExtension.FindChildByName(element, "EasyMode_MainGrid");
                }
                var control = element.FindName("TimeCursor") as UIElement;
                if (control != null)
                {
                    control.MouseLeftButtonDown -= new MouseButtonEventHandler(timeCursor_MouseLeftButtonDown);
                    control.MouseLeftButtonUp -= new MouseButtonEventHandler(timeCursor_MouseLeftButtonUp);
                }
                var viewer = element.FindName("EasyModeContentScrollViewer") as ScrollViewer;
                if (viewer != null)
                {
                    viewer.ScrollChanged -= new ScrollChangedEventHandler(trackScrollViewer_ScrollChanged);
                    viewer.PreviewMouseWheel -= new MouseWheelEventHandler(EasyModeContainer_PreviewMouseWheel);

                    var zoomSlider = (viewer as FrameworkElement).FindChildByName("SliderThumb") as Thumb;
                    if (zoomSlider != null)
                    {
                        zoomSlider.DragStarted -= new System.Windows.Controls.Primitives.DragStartedEventHandler(zoomSliderThumb_DragStarted);
                        zoomSlider.DragCompleted -= new System.Windows.Controls.Primitives.DragCompletedEventHandler(zoomSliderThumb_DragCompleted);
                    }
                }

                var timeBarGrid = element.FindName("TimebarGrid") as UIElement;
                if (timeBarGrid != null)
                {
                    timeBarGrid.MouseLeftButtonDown -= new MouseButtonEventHandler(timebarGrid_MouseLeftButtonDown);
                }
                var timeEditor = (ValueEditor)element.FindName("TimeDisplayer");
                if (timeEditor != null)
                {
                    timeEditor.ValueDragStarted -= new RoutedEventHandler(TimeDisplayerDragStarted);
                    timeEditor.ValueDragCompleted -= new RoutedEventHandler(TimeDisplayerDragCompleted);
                    timeEditor.ValueTextInput -= new RoutedEventHandler(TimeDisplayerTextInput);
                    timeEditor.ValueEditStart -= new RoutedEventHandler(TimeDisplayerValueEditStart);
                }
            }
        }

        /// <summary>
        /// Zooms when Control is the only modifier held, and otherwise scrolls horizontally. A
        /// positive delta zooms in; zero or a negative delta zooms out. Without Ctrl the offset
        /// moves by Delta/4 in integer division, so a 120 notch shifts it by 30.
        /// </summary>
        void EasyModeContainer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer viewer = sender as ScrollViewer;
            if (viewer != null && EasyModeBoardContainer != null)
            {
                if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control)
                {
                    if (e.Delta > 0)
                    {
                        easyModeVM.ZoomIn();
                    }
                    else
                    {
                        easyModeVM.ZoomOut();
                    }
                }
                else
                {
                    //scroll viewer should response horizontal change first
                    viewer.ScrollToHorizontalOffset(viewer.HorizontalOffset + e.Delta / 4);
                }
            }
        }

        #endregion


        #region Time Cursor

        /// <summary>
        /// Capturing the mouse on the cursor keeps it as the capture owner while the pointer moves
        /// outside it, which the drag tick checks. The timer is created on the first press and
        /// reused afterwards. Marking the event handled stops it from reaching elements further
        /// along the route.
        /// </summary>
        void timeCursor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Input.Mouse.Capture(sender as UIElement);

            var timeBar = EasyModeBoardContainer.FindName("EasyModeTimeBarContainer") as UIElement;
            if (timeBar == null)
            {
                return;
            }
            // The offset is measured against the cursor's computed position for the current time,
            // so the grab gap is preserved during dragging.
            _mouseDownDelta = Mouse.GetPosition(timeBar).X - EasyModeConstant.GetMarginFromTime(easyModeVM.CurrentTime,easyModeVM.EasyModeUIHeight, false); 

            if (_timeCursorTimer == null)
            {
                _timeCursorTimer = new DispatcherTimer();
                _timeCursorTimer.Interval = TimeSpan.FromMilliseconds(SHORT_DRAG_TIME);
                _timeCursorTimer.Tick += new EventHandler(_timeCursorTimer_Tick);
            }
            _timeCursorTimer.Start();

            e.Handled = true;
        }


        /// <summary>
        /// Releasing ends the drag, and the item at the final current time is selected. Selection
        /// happens only once the drag timer has been created by an earlier press.
        /// </summary>
        void timeCursor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Input.Mouse.Capture(null);

            if (_timeCursorTimer != null)
            {
                _timeCursorTimer.Stop();
                easyModeVM.SelectItemByCurrentTime();
            }
            e.Handled = true;
        }
        #endregion


        #region Forbidden cursor

        /// <summary>
        /// Acts as a one-shot: it stops itself first, then lifts the forced cursor on the window's
        /// root visual and sets the arrow cursor back.
        /// </summary>
        void _cursorTimer_Tick(object sender, EventArgs e)
        {
            _cursorTimer.Stop();
            if (easyModeView != null)
            {
                var hwnd = PresentationSource.FromVisual(easyModeView) as HwndSource;
                var rootElement = hwnd != null ? hwnd.RootVisual as FrameworkElement : null;
                if (rootElement != null)
                {
                    rootElement.ForceCursor = false;
                    rootElement.Cursor = Cursors.Arrow;
                }
            }
        }
        #endregion

        #region Time Cursor Dragging

        /// <summary>
        /// Covers a release that no button-up event reported: if the left button is no longer down,
        /// capture is dropped and the ticks stop.
        /// </summary>
        void _timeCursorTimer_Tick(object sender, EventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.Capture(null);
                if (_timeCursorTimer != null)
                {
                    _timeCursorTimer.Stop();
                }
                return;
            }

            var timeCursor = EasyModeBoardContainer.FindName("TimeCursor") as UIElement;

            // Ticks do nothing unless the time cursor still holds the capture taken at mouse-down.
            if (!timeCursor.IsMouseCaptured)
            {
                return;
            }

            //scroll timebar and scroll viewer

            
            var timeBar = EasyModeBoardContainer.FindName("EasyModeTimeBarContainer") as UIElement;

            double position = Mouse.GetPosition(timeBar).X - _mouseDownDelta;


            // The board is scrolled for the new position before the current time is derived from
            // that same position.
            easyModeVM.ScrollEasymodeBoard(position);

            //update current time
            easyModeVM.CurrentTime = easyModeVM.GetTimeByPos(position);

            // The next tick's interval is chosen from where the pointer is now.
            SelectTimerInterval(_timeCursorTimer);
        }



        /// <summary>
        /// Keeps the time bar scroll viewer horizontally in step with the content scroll viewer. It
        /// copies the offset only when the horizontal change is non-zero, but always records the
        /// latest offset.
        /// </summary>
        void trackScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as FrameworkElement;
            if (scrollViewer != null)
            {
                var timebarScrollViewer = scrollViewer.FindName("EasyModeTimeBarContainer") as ScrollViewer;
                if (e.HorizontalChange != 0 && timebarScrollViewer != null)
                {
                    timebarScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
                }
                _horizontaloffset = e.HorizontalOffset;
            }
            
        }
        /// <summary>
        /// A click on the time bar moves the current time to the clicked position and selects the
        /// item at that time.
        /// </summary>
        void timebarGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var timebarGrid = EasyModeBoardContainer.FindName("TimebarGrid") as UIElement;
            var position = Mouse.GetPosition(timebarGrid).X;
            easyModeVM.CurrentTime = easyModeVM.GetTimeByPos(position);
            easyModeVM.SelectItemByCurrentTime();
            e.Handled = true;
        }

        /// <summary>
        /// With a viewport 800 wide, a pointer at 850 or -5 gives a 200 ms interval, while a
        /// pointer at 400 gives 15 ms.
        /// </summary>
        private void SelectTimerInterval(DispatcherTimer timer)
        {
            var timeScrollViewer = EasyModeBoardContainer.FindName("EasyModeTimeBarContainer") as ScrollViewer;
            if (timeScrollViewer == null) return;

            var position = Mouse.GetPosition(timeScrollViewer).X;

            if (position > timeScrollViewer.ViewportWidth || position < 0)
            {
                timer.Interval = TimeSpan.FromMilliseconds(LONG_DRAG_TIME);
            }
            else
            {
                timer.Interval = TimeSpan.FromMilliseconds(SHORT_DRAG_TIME);
            }
        }
        #endregion

        #region ValueEditor - TimeDisplayer

        /// <summary>
        /// ValueChanged is subscribed only for the length of a drag, so keeping the time cursor
        /// visible follows dragged values only. Value changes made any other way do not trigger it
        /// through this handler.
        /// </summary>
        void TimeDisplayerDragStarted(object sender, RoutedEventArgs e)
        {
            ((ValueEditor)sender).ValueChanged += EditorValueChanged;
        }

        void TimeDisplayerDragCompleted(object sender, RoutedEventArgs e)
        {
            ((ValueEditor)sender).ValueChanged -= EditorValueChanged;
        }

        void TimeDisplayerTextInput(object sender, RoutedEventArgs e)
        {
            easyModeVM.ScrollKeepTimeCursorVisible();
        }

        /// <summary>
        /// Playback is paused as soon as the user starts editing the time value.
        /// </summary>
        void TimeDisplayerValueEditStart(object sender, RoutedEventArgs e)
        {
            EditingViewSolution.PreivewView.MainPlayback.Pause();
        }

        void EditorValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            easyModeVM.ScrollKeepTimeCursorVisible();
        }
        #endregion

        #region ZoomSlider
        /// <summary>
        /// Flags that a zoom slide is in progress and records, at its start, whether the time
        /// cursor was visible, storing the result in isKeepTimeCursorMiddle.
        /// </summary>
        void zoomSliderThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            if (easyModeVM != null)
            {
                easyModeVM.isSlidingZoom = true;
                easyModeVM.isKeepTimeCursorMiddle = easyModeVM.DetectTimeCursorVisible();
            }
        }
        void zoomSliderThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (easyModeVM != null)
            {
                easyModeVM.isSlidingZoom = false;
            }
        }
        #endregion

        #region Focus
        internal void FocusEasyMode()
        {
            if (easyModeView != null)
            {
                Keyboard.Focus(easyModeView);
            }
        }

        /// <summary>
        /// Forces the prohibition cursor on the window's root visual. Stopping and then starting
        /// the timer restarts its countdown, so repeated calls keep the cursor until half a second
        /// after the last one.
        /// </summary>
        internal void ForceForbiddenCursor()
        {
            if (easyModeView != null)
            {
                var hwnd = PresentationSource.FromVisual(easyModeView) as HwndSource;
                var rootElement = hwnd != null ? hwnd.RootVisual as FrameworkElement : null;
                if (rootElement != null)
                {
                    rootElement.ForceCursor = true;
                    rootElement.Cursor = CursorHelper.Prohibition;
                }
                if (_cursorTimer.IsEnabled)
                {
                    _cursorTimer.Stop();
                }
                _cursorTimer.Start();
            }
        }
        #endregion


    }

}
