/*
 * Shows a separate balloon window that points at this control, driven by the two-way
 * IsBalloonVisible property. Setting the property, or loading the control, reaches the instance
 * IsBalloonVisible_Changed. While the control is loaded, that method counts the showing in
 * application configuration. It then creates or reuses a BalloonWindow when CanShowTip allows, and
 * hides the window otherwise. BalloonWindow reads the remaining properties for its style,
 * placement, clipping and timeout. Unloading the control closes the window and resets the
 * property.
 */
namespace SelleVan.EditingUI.UICommon
{
    using SelleVan.Common;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Threading;

    [ContentProperty("Content")]
    public class BalloonTip : Control
    {
        public static readonly DependencyProperty WindowStyleProperty = DependencyProperty.Register("WindowStyle", typeof(System.Windows.Style), typeof(BalloonTip));
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(BalloonTip));
        public static readonly DependencyProperty HorizontalArrowOffsetProperty = DependencyProperty.Register("HorizontalArrowOffset", typeof(double), typeof(BalloonTip));
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(BalloonTip));
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(BalloonTip));
        public static readonly DependencyProperty ArrowPlacementProperty = DependencyProperty.Register("ArrowPlacement", typeof(BalloonTipArrowPlacement), typeof(BalloonTip));
        public static readonly DependencyProperty TimeoutProperty = DependencyProperty.Register("Timeout", typeof(TimeSpan), typeof(BalloonTip));
        public static readonly DependencyProperty ClippingElementProperty = DependencyProperty.Register("ClippingElement", typeof(System.Windows.FrameworkElement), typeof(BalloonTip));
        /// <summary>
        /// Two-way by default, so a bound flag is cleared when the window closes itself and this
        /// code sets the property back to false.
        /// </summary>
        public static readonly DependencyProperty IsBalloonVisibleProperty = DependencyProperty.Register("IsBalloonVisible", typeof(bool), typeof(BalloonTip), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(IsBalloonVisible_Changed)));
        /// <summary>
        /// Created on first show and reused across hide and show. It is null again after the window
        /// unloads or after this control unloads.
        /// </summary>
        private BalloonWindow balloonWindow;

        public BalloonTip()
        {
            base.Loaded += new RoutedEventHandler(this.self_Loaded);
            base.Unloaded += new RoutedEventHandler(this.self_Unloaded);
        }

        /// <summary>
        /// Runs deferred from Unloaded. The field is nulled before IsBalloonVisible is reset, so
        /// the change handler finds no window left to hide.
        /// </summary>
        private void AdjustInvisibleUnloaded()
        {
            if (this.balloonWindow != null)
            {
                this.balloonWindow.Close();
                this.balloonWindow = null;
                this.IsBalloonVisible = false;
            }
        }

        protected virtual void AfterBalloonVisibleChange()
        {
            // Counts showings and saves configuration only while the count is below 10, so later
            // shows do not rewrite it. This runs on every change to true while loaded, even when
            // CanShowTip then refuses the tip.
            if (AppSolution.Configuration.MovieWizard.TipCount < 10)
            {
                AppSolution.Configuration.MovieWizard.TipCount++;
                AppSolution.Configuration.Save();
            }
        }

        /// <summary>
        /// IsBalloonVisible is reset while the field still holds the window, so if this control is
        /// loaded, the change handler calls Hide on it. The window is unhooked and dropped
        /// afterwards, so the next show builds a new one.
        /// </summary>
        private void balloonWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.balloonWindow != null)
            {
                this.IsBalloonVisible = false;
                this.balloonWindow.Unloaded -= new RoutedEventHandler(this.balloonWindow_Unloaded);
                this.balloonWindow = null;
            }
        }

        /// <summary>
        /// A virtual gate over the configuration flag; subclasses can change when the tip may
        /// appear.
        /// </summary>
        protected virtual bool CanShowTip()
        {
            return AppSolution.Configuration.MovieWizard.CanShowTip;
        }

        /// <summary>
        /// The static property callback forwards to the instance method; objects that are not a
        /// BalloonTip are ignored.
        /// </summary>
        private static void IsBalloonVisible_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BalloonTip tip = d as BalloonTip;
            if (tip != null)
            {
                tip.IsBalloonVisible_Changed();
            }
        }

        private void IsBalloonVisible_Changed()
        {
            // Changes made while the control is not loaded are ignored here. self_Loaded replays
            // the current value once loading has finished.
            if (base.IsLoaded)
            {
                if (this.IsBalloonVisible)
                {
                    this.AfterBalloonVisibleChange();
                }
                if (this.IsBalloonVisible && this.CanShowTip())
                {
                    // Reuses a hidden window when one exists, so showing again after a hide does
                    // not stack a second window.
                    if (this.balloonWindow == null)
                    {
                        this.balloonWindow = new BalloonWindow(this);
                        this.balloonWindow.Unloaded += new RoutedEventHandler(this.balloonWindow_Unloaded);
                    }
                    this.balloonWindow.Show();
                }
                else if (this.balloonWindow != null)
                {
                    this.balloonWindow.Hide();
                }
            }
        }

        private void self_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferred through the dispatcher, so the visibility check runs after the Loaded event
            // has returned rather than inside it.
            this.Dispatcher.BeginInvoke(new Action(() => this.IsBalloonVisible_Changed()), new object[0]);
        }

        private void self_Unloaded(object sender, RoutedEventArgs e)
        {
            // Also deferred, so the close and reset happen after the Unloaded event has returned.
            this.Dispatcher.BeginInvoke(new Action(() => this.AdjustInvisibleUnloaded()), new object[0]);
        }

        /// <summary>
        /// When set, BalloonWindow clamps its screen position to this element's bounds.
        /// </summary>
        public System.Windows.FrameworkElement ClippingElement
        {
            get
            {
                return (System.Windows.FrameworkElement) base.GetValue(ClippingElementProperty);
            }
            set
            {
                base.SetValue(ClippingElementProperty, value);
            }
        }

        public object Content
        {
            get
            {
                return base.GetValue(ContentProperty);
            }
            set
            {
                base.SetValue(ContentProperty, value);
            }
        }

        /// <summary>
        /// Subtracted from the anchor's x, so the arrow tip sits on the anchor point.
        /// </summary>
        public double HorizontalArrowOffset
        {
            get
            {
                return (double) base.GetValue(HorizontalArrowOffsetProperty);
            }
            set
            {
                base.SetValue(HorizontalArrowOffsetProperty, value);
            }
        }

        public double HorizontalOffset
        {
            get
            {
                return (double) base.GetValue(HorizontalOffsetProperty);
            }
            set
            {
                base.SetValue(HorizontalOffsetProperty, value);
            }
        }

        public bool IsBalloonVisible
        {
            get
            {
                return (bool) base.GetValue(IsBalloonVisibleProperty);
            }
            set
            {
                base.SetValue(IsBalloonVisibleProperty, value);
            }
        }

        public BalloonTipArrowPlacement ArrowPlacement
        {
            get
            {
                return (BalloonTipArrowPlacement) base.GetValue(ArrowPlacementProperty);
            }
            set
            {
                base.SetValue(ArrowPlacementProperty, value);
            }
        }

        /// <summary>
        /// The default is TimeSpan.Zero, because the property is registered without metadata, and
        /// zero means the window never times out.
        /// </summary>
        public TimeSpan Timeout
        {
            get
            {
                return (TimeSpan) base.GetValue(TimeoutProperty);
            }
            set
            {
                base.SetValue(TimeoutProperty, value);
            }
        }

        public double VerticalOffset
        {
            get
            {
                return (double) base.GetValue(VerticalOffsetProperty);
            }
            set
            {
                base.SetValue(VerticalOffsetProperty, value);
            }
        }

        public System.Windows.Style WindowStyle
        {
            get
            {
                return (System.Windows.Style) base.GetValue(WindowStyleProperty);
            }
            set
            {
                base.SetValue(WindowStyleProperty, value);
            }
        }
    }
}
