/*
 * Shows the preview full screen in a borderless window that is maximized once its handle exists,
 * optionally on a second or extended monitor. The caller's preview element is placed inside the
 * FullSamplePlayer border when that border loads, and it is taken out again on closing. A control
 * panel bound to the same PreviewViewModel is added on top. A DispatcherTimer hides the control
 * bar and cursor after three seconds without mouse movement; moving the mouse shows them and
 * restarts the countdown. Escape, F11 and double-click leave full screen through SwitchToNormal,
 * and dragging the slider's background thumb seeks the movie.
 */
namespace SelleVan.EditingUI
{
    using Common;
    using Editing;
    using Ellemex.UI;
    using System;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// FullScreenPlayerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FullScreenPlayerWindow : Window
    {

        #region Field
        /// <summary>
        /// Also serves as the control bar's DataContext. Exits, seeks and the auto-hide check all
        /// go through it.
        /// </summary>
        private PreviewViewModel _previewVM;
        /// <summary>
        /// The FullSamplePlayer border that hosts _model. It is cast to Border whenever its child
        /// is set or cleared.
        /// </summary>
        private FrameworkElement _player;
        /// <summary>
        /// The preview element owned by the caller. It lives inside _player only while this window
        /// is open.
        /// </summary>
        private FrameworkElement _model;
        private FullScreenControlPanel _controlPanel;
        /// <summary>
        /// The slider value at drag start. Each DragDelta adds the total dragged distance to this
        /// value, not to the latest one.
        /// </summary>
        private double _startValue;
        /// <summary>
        /// Countdown that auto-hides the control bar and the cursor.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Seconds without mouse movement before the bar and cursor hide.
        /// </summary>
        private const double Interval = 3.0;
        /// <summary>
        /// True when playback was running as a drag started, so that DragCompleted resumes it.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Cursor put back on the grid when the mouse moves after the cursor was hidden.
        /// </summary>
        private Cursor MouseCursor = Cursors.Arrow;
        /// <summary>
        /// Whether full screen should go to another monitor. Window_Loaded reads it as well.
        /// </summary>
        private bool _extendScreen;
        /// <summary>
        /// Whether DisplayMonitor reported that the extended display had to be switched on first.
        /// </summary>
        private bool _needExtend;
        #endregion

        #region Method
        /// <summary>
        /// Sets placement only; the public constructor runs this first, then wires up content,
        /// handlers and the timer. Every branch leaves the window in Normal state, and
        /// SourceInitialized later maximizes it on whichever screen it was placed.
        /// </summary>
        private FullScreenPlayerWindow(bool extend)
        {
            _extendScreen = extend;
            InitializeComponent();
            if (_extendScreen)
            {
                _needExtend = DisplayMonitor.NeedExtendMonitor();
                if (_needExtend)
                {
                    DisplayMonitor.ChageToExtendMonitor();
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    // Blocks the UI thread for two seconds under a wait cursor after the display
                    // switch, before the screens are examined below.
                    System.Threading.Thread.Sleep(2000);
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
                Window parent = Application.Current.MainWindow;
                // The main window's center in screen units, used to tell which monitor the main
                // window is on.
                System.Windows.Point center = new System.Windows.Point(parent.Left + parent.ActualWidth / 2, parent.Top + parent.ActualHeight / 2);
                // With several screens, the window goes to the top-left corner of the first screen
                // that does not contain that center.
                if (System.Windows.Forms.Screen.AllScreens.Length > 1)
                {
                    bool bShowInExistedMonitors = false;
                    foreach (System.Windows.Forms.Screen scr in System.Windows.Forms.Screen.AllScreens)
                    {
                        if (!scr.Bounds.Contains(new System.Drawing.Point((int)center.X, (int)center.Y)))
                        {
                            WindowStartupLocation = WindowStartupLocation.Manual;
                            Left = scr.Bounds.Left;
                            Top = scr.Bounds.Top;
                            WindowState = WindowState.Normal;
                            bShowInExistedMonitors = true;
                            break;
                        }
                    }
                    //SHOW FULL SCREEN WINDOW IN MAIN WINDOW
                    if (!bShowInExistedMonitors)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        WindowState = WindowState.Normal;
                    }
                }
                else
                {
                    System.Windows.Point p = new System.Windows.Point();
                    // With one screen, DisplayMonitor is asked for a position on an extended
                    // monitor. If it gives none, the window centers on the main screen.
                    if (DisplayMonitor.GetExtendMonitorCenter(center, ref p))
                    {
                        WindowStartupLocation = WindowStartupLocation.Manual;
                        Left = p.X;
                        Top = p.Y;
                        WindowState = WindowState.Normal;
                    }
                    else
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        WindowState = WindowState.Normal;
                    }
                }
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                WindowState = WindowState.Normal;
            }
            // The window is borderless, has no taskbar button and cannot be resized, so once
            // maximized it fills the screen.
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
        }
        public FullScreenPlayerWindow(PreviewViewModel preview, FrameworkElement child, bool extend) : this(extend)
        {
            // FullSamplePlayer must be a Border, because _player_Loaded and the closing handler
            // cast it to one to set its Child.
            this._player = this.FullSamplePlayer as FrameworkElement;
            this._model = child;
            this._previewVM = preview;

            // The control panel sits in ContainerGrid over the player, with its bar bound to the
            // same view model.
            this._controlPanel = new FullScreenControlPanel();
            this._controlPanel.ControlBar.DataContext = this._previewVM;
            ContainerGrid.Children.Add(this._controlPanel);

            AttachEventHandler();
            // The timer starts right away, so the bar hides three seconds after opening unless the
            // mouse moves or the tick check keeps it up.
            this._timer = new DispatcherTimer();
            this._timer.Interval = TimeSpan.FromSeconds(Interval);
            this._timer.Tick += this.Timer_Tick;

            if (this._timer != null)
            {
                this._timer.Start();
            }
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Runs every three seconds while enabled. When it hides the bar it also stops itself, and
        /// only mouse movement starts it again.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // With a view model present, the bar stays up while playback is not Running; it also
            // stays up while the pointer is over it. The timer keeps running in these cases, so
            // the check repeats.
            if (this._previewVM != null
                && this._previewVM.PlaybackState != PlaybackState.Running || this._controlPanel.ControlBar.IsMouseOver)
            {
                return;
            }

            this._controlPanel.ControlBar.Visibility = Visibility.Hidden;
            // Setting the grid's cursor to None hides the pointer. The mouse-move handlers look
            // for this value to restore MouseCursor.
            ContainerGrid.Cursor = Cursors.None;
            this._timer.Stop();
        }

        private void FullScreenPlayerWindow_Deactivated(object sender, EventArgs e)
        {
        }

        private void SwitchBackButton_Click(object sender, RoutedEventArgs e)
        {
            this._previewVM.SwitchToNormal();
        }

        /// <summary>
        /// Runs when the border loads and gives the caller's preview element its new parent in this
        /// window.
        /// </summary>
        private void _player_Loaded(object sender, RoutedEventArgs e)
        {
            ((this._player as Border).Child) = this._model;
            //must flush at secnd time
            if (this._model is System.Windows.Forms.Integration.WindowsFormsHost)
            {
                if (this._previewVM.PlaybackState != PlaybackState.Running)
                {
                    this._previewVM.Flush();
                }
            }
        }

        private void AttachEventHandler()
        {
            this._player.Loaded += this._player_Loaded;
            // AddHandler on the grid catches mouse-down and mouse-move events bubbling up from its
            // children, including the control panel.
            ContainerGrid.AddHandler(MouseDownEvent, new MouseButtonEventHandler(ContainerGrid_MouseDoubleDown));
            ContainerGrid.AddHandler(MouseMoveEvent, new MouseEventHandler(ContainerGrid_MouseMove));
            this.Deactivated += this.FullScreenPlayerWindow_Deactivated;
            this.Closing += this.FullScreenPlayerWindow_Closing;
            // Key handling is attached to both the window and the control panel, and the handler
            // marks every key as handled.
            this.KeyDown += FullScreenPlayerWindow_KeyDown;
            // Maximizing waits until the window handle exists, which is after the constructor has
            // placed the window on its target screen.
            this.SourceInitialized += (s, a) => WindowState = WindowState.Maximized;
            (this._controlPanel.PlayerSlider as Slider).Loaded += PlayerSlider_Loaded;
            
            this._controlPanel.SwitchBackButton.Click += this.SwitchBackButton_Click;
            this._controlPanel.KeyDown += FullScreenPlayerWindow_KeyDown;
        }

        /// <summary>
        /// Windows Forms counterparts of the WPF key, mouse-move and double-click handlers, with
        /// the same effects.
        /// </summary>
        private void pc_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            var key = e.KeyCode;
            if (key == System.Windows.Forms.Keys.Escape ||
                key == System.Windows.Forms.Keys.F11)
            {
                this._previewVM.SwitchToNormal();
            }
            e.Handled = true;
        }
        private void pc_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this._controlPanel.ControlBar.Visibility != Visibility.Visible)
            {
                this._controlPanel.ControlBar.Visibility = Visibility.Visible;
            }
            if (this.ContainerGrid.Cursor == Cursors.None)
            {
                this.ContainerGrid.Cursor = this.MouseCursor;
            }
            if (this._timer.IsEnabled)
            {
                this._timer.Stop();
            }
            this._timer.Start();
        }
        private void pc_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this._previewVM.SwitchToNormal();
        }

        /// <summary>
        /// Unhooks the window, grid, slider and panel handlers. RemoveHandler with a new delegate
        /// works because delegates to the same method on the same instance compare equal.
        /// </summary>
        private void DetachEventHandler()
        {
            this._player.Loaded -= this._player_Loaded;
            ContainerGrid.RemoveHandler(MouseDownEvent, new MouseButtonEventHandler(ContainerGrid_MouseDoubleDown));
            ContainerGrid.RemoveHandler(MouseMoveEvent, new MouseEventHandler(ContainerGrid_MouseMove));
            this.Deactivated -= this.FullScreenPlayerWindow_Deactivated;
            this.Closing -= this.FullScreenPlayerWindow_Closing;
            this.KeyDown -= this.FullScreenPlayerWindow_KeyDown;
            (this._controlPanel.PlayerSlider as Slider).Loaded -= PlayerSlider_Loaded;

            ContainerGrid.RemoveHandler(MouseDownEvent, new MouseButtonEventHandler(ContainerGrid_MouseDoubleDown));
            this._controlPanel.SwitchBackButton.Click -= this.SwitchBackButton_Click;
            this._controlPanel.KeyDown -= this.FullScreenPlayerWindow_KeyDown;
        }
        /// <summary>
        /// Stops the timer and drops its handler before unhooking. It then empties the border so
        /// the caller's element is no longer parented here and can be placed elsewhere.
        /// </summary>
        private void FullScreenPlayerWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this._timer != null)
            {
                this._timer.Stop();
                this._timer.Tick -= this.Timer_Tick;
            }
            DetachEventHandler();
            ((this._player as Border).Child) = null;
        }
        /// <summary>
        /// Bound to MouseDown. A ClickCount above 1 makes it a double-click handler that leaves
        /// full screen and stops the event there.
        /// </summary>
        private void ContainerGrid_MouseDoubleDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
            {
                this._previewVM.SwitchToNormal();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Any movement shows the bar and the cursor. Calling Stop and then Start resets the timer,
        /// so hiding comes three seconds after the last movement.
        /// </summary>
        private void ContainerGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._controlPanel.ControlBar.Visibility != Visibility.Visible)
            {
                this._controlPanel.ControlBar.Visibility = Visibility.Visible;
            }
            if (this.ContainerGrid.Cursor == Cursors.None)
            {
                this.ContainerGrid.Cursor = this.MouseCursor;
            }
            if (this._timer.IsEnabled)
            {
                this._timer.Stop();
            }
            this._timer.Start();
        }

        /// <summary>
        /// Escape and F11 leave full screen. Every key is marked as handled, so none travels on to
        /// other handlers.
        /// </summary>
        private void FullScreenPlayerWindow_KeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;
            if (key == Key.Escape ||
                key == Key.F11)
            {
                this._previewVM.SwitchToNormal();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Hooks the background thumb found inside the slider's template, and maps the PlayerSlider
        /// small steps to one-frame seeks.
        /// </summary>
        private void PlayerSlider_Loaded(object sender, RoutedEventArgs e)
        {
            Slider ctrl = this._controlPanel.PlayerSlider;
            if (ctrl != null)
            {
                Thumb bgThumb = ctrl.FindChildByName("BackgroundThumb") as Thumb;
                if (bgThumb != null)
                {
                    bgThumb.DragStarted += bgThumb_DragStarted;
                    bgThumb.DragDelta += bgThumb_DragDelta;
                    bgThumb.DragCompleted += bgThumb_DragCompleted;
                }

                PlayerSlider playerSlider = ctrl as PlayerSlider;
                if (playerSlider != null)
                {
                    playerSlider.IncreaseSmall += (a, b) => this._previewVM.SeekToNextFrame();
                    playerSlider.DecreaseSmall += (a, b) => this._previewVM.SeekToPreviousFrame();
                }
            }
        }
        /// <summary>
        /// Converts the drag distance in pixels to slider units, adds it to _startValue, then
        /// floors and clamps the result to [Minimum, Maximum]. For example, 50 px on a 500 px
        /// slider with Maximum 1000 is 100 units, so from a start of 200 the new value is 300. The
        /// slider itself is not set here; the old and new values are published through
        /// MovieTimeShowChangedEvent.
        /// </summary>
        void bgThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Slider slider = this._controlPanel.PlayerSlider;

            var horizonalChange = e.HorizontalChange;
            horizonalChange = horizonalChange / slider.ActualWidth * slider.Maximum;
            horizonalChange = horizonalChange + _startValue;
            var newValue = Convert.ToInt64(Math.Max(slider.Minimum, Math.Min(Math.Floor(horizonalChange), slider.Maximum)));
            var oldValue = Convert.ToInt64(Math.Max(slider.Minimum, Math.Min(Math.Floor(_startValue), slider.Maximum)));
            EditingSolution.GetEvent<Movie.Interface.MovieTimeShowChangedEvent>().Publish(new Movie.Interface.MovieTimeShowChangedEventArgs(oldValue, newValue));
        }

        /// <summary>
        /// Prepares a drag: it remembers whether playback was running for DragCompleted, calls
        /// StartSeek on the view model, and chooses the base value for DragDelta.
        /// </summary>
        void bgThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            Slider slider = this._controlPanel.PlayerSlider;
            if (slider != null)
            {
                Thumb sliderThumb = slider.FindChildByName("SliderThumb") as Thumb;
                if (sliderThumb != null)
                {
                    if (this._previewVM.PlaybackState == PlaybackState.Running)
                    {
                        this._isRunning = true;
                    }
                    this._previewVM.StartSeek();
                    // Pointer X relative to the slider thumb. A value outside [0, thumb width]
                    // means the drag began on the bar away from the thumb.
                    double mark = Mouse.GetPosition(sliderThumb).X;
                    if (mark < 0 || mark > sliderThumb.ActualWidth)
                    {
                        // In that case the movie first jumps to the pointed spot, and that spot
                        // becomes the base. Otherwise the drag starts from the slider's current
                        // value.
                        this._startValue = StartSeek();
                    }
                    else
                    {
                        this._startValue = slider.Value;
                    }
                }
            }
        }

        /// <summary>
        /// FinishSeek is called only when the template has its SliderThumb, the same condition
        /// under which DragStarted called StartSeek. Playback then resumes if it was running before
        /// the drag.
        /// </summary>
        void bgThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Slider slider = this._controlPanel.PlayerSlider;
            if (slider != null)
            {
                if (slider.FindChildByName("SliderThumb") is Thumb sliderThumb)
                {
                    this._previewVM.FinishSeek();
                }
            }
            if (this._isRunning)
            {
                this._previewVM.Play();
                this._isRunning = false;
            }
        }
        /// <summary>
        /// Maps the pointer X over the slider to a floored, clamped value; for example, 125 px on a
        /// 500 px slider with Maximum 1000 gives 250. It seeks the main playback there and returns
        /// the value as the drag base.
        /// </summary>
        private double StartSeek()
        {
            Slider slider = this._controlPanel.PlayerSlider;

            var mark = Mouse.GetPosition(slider).X;
            mark = mark / slider.ActualWidth * slider.Maximum;
            var newValue = Convert.ToInt64(Math.Max(slider.Minimum, Math.Min(Math.Floor(mark), slider.Maximum)));

            EditingViewSolution.PreivewView.MainPlayback.Seek(newValue, true);
            return newValue;
        }
        /// <summary>
        /// When the window is shown on another monitor, it is not kept above other windows.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_extendScreen)
            {
                Topmost = false;
            }
        }
        #endregion
    }
}
