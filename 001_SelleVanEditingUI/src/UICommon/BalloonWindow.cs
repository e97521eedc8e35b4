/*
 * A top-level window that shows a BalloonTip's content beside it and follows it on screen. It
 * takes the tip as data context and as the source of its style. When loaded, it adopts the window
 * that contains the tip as owner, subscribes to the owner's and the tip's move, size, state and
 * layout events, and may start a timeout timer. Those events call UpdatePosition, which recomputes
 * Left and Top. The window closes on the Close command, on the timer or when the tip unloads. Its
 * own Unloaded handler removes the subscriptions and stops the timer.
 */
namespace SelleVan.EditingUI.UICommon
{
    using SelleVan.Common;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    public class BalloonWindow : Window
    {
        private BalloonTip hostingControl;
        /// <summary>
        /// Exists only when the tip's Timeout is nonzero, and is stopped and cleared on unload.
        /// </summary>
        private DispatcherTimer timeoutTimer;

        public BalloonWindow(BalloonTip hostingControl)
        {
            if (hostingControl == null)
            {
                throw new ArgumentNullException("hostingControl");
            }
            this.hostingControl = hostingControl;
            base.Loaded += new RoutedEventHandler(this.self_Loaded);
            base.Unloaded += new RoutedEventHandler(this.self_Unloaded);
            base.DataContext = hostingControl;
            base.Style = hostingControl.WindowStyle;
            // Lets content such as a button bound to ApplicationCommands.Close shut the window.
            base.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, new ExecutedRoutedEventHandler(this.close_Executed)));
        }

        private void close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            base.Close();
        }

        private void hostingControl_LayoutUpdated(object sender, EventArgs e)
        {
            this.UpdatePosition();
        }

        private void hostingControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdatePosition();
        }

        private void hostingControl_Unloaded(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            this.UpdatePosition();
        }

        private void Owner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdatePosition();
        }

        private void Owner_StateChanged(object sender, EventArgs e)
        {
            this.UpdatePosition();
        }

        /// <summary>
        /// After the balloon handles a key press, activation goes back to the owner window.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (base.Owner != null)
            {
                base.Owner.Activate();
            }
        }

        /// <summary>
        /// Likewise for mouse presses, so clicking the balloon does not leave it as the active
        /// window.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (base.Owner != null)
            {
                base.Owner.Activate();
            }
        }

        /// <summary>
        /// Right and bottom placements subtract this window's own size, so any size change needs a
        /// new position.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            this.UpdatePosition();
        }

        private void self_Loaded(object sender, RoutedEventArgs e)
        {
            // If the tip is in no window, nothing is subscribed, no timer starts and the position
            // is never set.
            base.Owner = Window.GetWindow(this.hostingControl);
            if (base.Owner != null)
            {
                // A failed activation is only traced, so loading carries on.
                try
                {
                    base.Owner.Activate();
                }
                catch (Win32Exception exception)
                {
                    Trace.TraceWarning("{0}", new object[] { exception });
                }
                base.Owner.StateChanged += new EventHandler(this.Owner_StateChanged);
                base.Owner.LocationChanged += new EventHandler(this.Owner_LocationChanged);
                base.Owner.SizeChanged += new SizeChangedEventHandler(this.Owner_SizeChanged);
                this.hostingControl.SizeChanged += new SizeChangedEventHandler(this.hostingControl_SizeChanged);
                this.hostingControl.LayoutUpdated += new EventHandler(this.hostingControl_LayoutUpdated);
                this.hostingControl.Unloaded += new RoutedEventHandler(this.hostingControl_Unloaded);
                if (this.hostingControl.Timeout != TimeSpan.Zero)
                {
                    // This constructor starts the timer at once. After Timeout it ticks at idle
                    // priority and closes the window.
                    this.timeoutTimer = new DispatcherTimer(this.hostingControl.Timeout, DispatcherPriority.ApplicationIdle, new EventHandler(this.timeoutTimer_Tick), Dispatcher.CurrentDispatcher);
                }
                this.UpdatePosition();
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in self_Loaded; the owner events are removed only if an
        /// owner was set.
        /// </summary>
        private void self_Unloaded(object sender, RoutedEventArgs e)
        {
            if (base.Owner != null)
            {
                base.Owner.LocationChanged -= new EventHandler(this.Owner_LocationChanged);
                base.Owner.SizeChanged -= new SizeChangedEventHandler(this.Owner_SizeChanged);
                base.Owner.StateChanged -= new EventHandler(this.Owner_StateChanged);
                base.Owner = null;
            }
            if (this.timeoutTimer != null)
            {
                this.timeoutTimer.Stop();
                this.timeoutTimer = null;
            }
            this.hostingControl.Unloaded -= new RoutedEventHandler(this.hostingControl_Unloaded);
            this.hostingControl.SizeChanged -= new SizeChangedEventHandler(this.hostingControl_SizeChanged);
            this.hostingControl.LayoutUpdated -= new EventHandler(this.hostingControl_LayoutUpdated);
        }

        private void timeoutTimer_Tick(object sender, EventArgs e)
        {
            base.Close();
        }

        private void UpdatePosition()
        {
            // While the tip is hidden the window keeps its last position.
            if (this.hostingControl.IsVisible)
            {
                // The anchor starts at the tip's centre. A positive horizontal offset moves it to
                // the left edge and a negative one to the right edge. A positive vertical offset
                // moves it to the bottom edge and a negative one to the top edge. Zero keeps the
                // centre on that axis. For a 100x40 tip with HorizontalOffset 5 and VerticalOffset
                // -3, the anchor is (0,0).
                Point point = new Point(this.hostingControl.ActualWidth / 2.0, this.hostingControl.ActualHeight / 2.0);
                if (this.hostingControl.HorizontalOffset > 0.0)
                {
                    point.X = 0.0;
                }
                if (this.hostingControl.HorizontalOffset < 0.0)
                {
                    point.X = this.hostingControl.ActualWidth;
                }
                if (this.hostingControl.VerticalOffset > 0.0)
                {
                    point.Y = this.hostingControl.ActualHeight;
                }
                if (this.hostingControl.VerticalOffset < 0.0)
                {
                    point.Y = 0.0;
                }
                Point point2 = NativeMethods.ConvertPixelToDIU(this.hostingControl.PointToScreen(point));
                double top = 0.0;
                double left = 0.0;
                // Right placements subtract the window width and bottom placements subtract its
                // height; Left and None place as TopLeft, Right as TopRight. For TopLeft with the
                // anchor at (300,200), VerticalOffset 10, HorizontalArrowOffset 20 and
                // HorizontalOffset 0, the result is top 190 and left 280.
                switch (this.hostingControl.ArrowPlacement)
                {
                    case BalloonTipArrowPlacement.TopLeft:
                    default:
                        top = point2.Y - this.hostingControl.VerticalOffset;
                        left = (point2.X - this.hostingControl.HorizontalArrowOffset) + this.hostingControl.HorizontalOffset;
                        break;

                    case BalloonTipArrowPlacement.TopRight:
                    case BalloonTipArrowPlacement.Right:
                        top = point2.Y - this.hostingControl.VerticalOffset;
                        left = ((point2.X - base.ActualWidth) - this.hostingControl.HorizontalArrowOffset) + this.hostingControl.HorizontalOffset;
                        break;

                    case BalloonTipArrowPlacement.BottomLeft:
                        top = (point2.Y - base.ActualHeight) - this.hostingControl.VerticalOffset;
                        left = (point2.X - this.hostingControl.HorizontalArrowOffset) + this.hostingControl.HorizontalOffset;
                        break;

                    case BalloonTipArrowPlacement.BottomRight:
                        top = (point2.Y - base.ActualHeight) - this.hostingControl.VerticalOffset;
                        left = ((point2.X - base.ActualWidth) - this.hostingControl.HorizontalArrowOffset) + this.hostingControl.HorizontalOffset;
                        break;
                }
                // Clamping keeps the window inside the clipping element's screen rectangle. With
                // the element spanning x 100 to 500 and a window 150 wide, left is held between
                // 100 and 350. If the window is wider than the element, Max wins and left sits on
                // the element's left edge.
                FrameworkElement clippingElement = this.hostingControl.ClippingElement;
                if (clippingElement != null)
                {
                    Point point3 = NativeMethods.ConvertPixelToDIU(clippingElement.PointToScreen(new Point(0.0, 0.0)));
                    Point point4 = NativeMethods.ConvertPixelToDIU(clippingElement.PointToScreen(new Point(clippingElement.ActualWidth, clippingElement.ActualHeight)));
                    left = Math.Max(point3.X, Math.Min(left, point4.X - base.ActualWidth));
                    top = Math.Max(point3.Y, Math.Min(top, point4.Y - base.ActualHeight));
                }
                base.Left = left;
                base.Top = top;
            }
        }
    }
}
