/*
 * Trim dialog for a subtitle: a zoomable timeline with a time cursor and mark-in and mark-out
 * thumbs, all backed by a PreTrimViewModel. Dragging is polled rather than event-driven.
 * Mouse-down captures the element and records the grab offset. A DispatcherTimer then turns the
 * pointer x into a frame, clamps it, writes it to the view model, and scrolls it into view. The
 * timer ticks fast while the position is visible and slowly once it is off screen. Playback steps
 * CurrentTime one frame per tick at the timeline frame rate. OK can first ask PreTrimWarnDlg for a
 * cut type.
 */
namespace SelleVan.EditingUI
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Input;
  using System.Windows.Threading;
  using SelleVan.Common;
  using SelleVan.NVResources;
  
  public partial class SubtitleTrimDlg
  {
    /// <summary>
    /// Drag timer intervals in milliseconds: the short one while the dragged position is inside the
    /// viewport, the long one while it is outside, which slows the edge scrolling.
    /// </summary>
    private const int SHORT_DRAG_TIME = 15;
    private const int LONG_DRAG_TIME = 200;

    /// <summary>
    /// Is null when DataContext is not a PreTrimViewModel.
    /// </summary>
    private PreTrimViewModel ViewModel
    {
      get { return DataContext as PreTrimViewModel; }
    }

    public SubtitleTrimDlg(PreTrimViewModel viewModel)
    {
      InitializeComponent();
      DataContext = viewModel;
      Owner = AppSolution.MainWindow;
      Title = Strings.TrimMode + " " + Strings.EditingSubtitle;
      Width = AppSolution.Configuration.Preview.PretrimWidth;
      Height = AppSolution.Configuration.Preview.PretrimHeight;
    }

    /// <summary>
    /// Assigns each mark to itself so its setter runs again after the window has loaded, then puts
    /// the cursor on the mark-in.
    /// </summary>
    private void ToolWindow_Loaded(object sender, RoutedEventArgs e)
    {
      ViewModel.MarkIn = ViewModel.MarkIn;
      ViewModel.MarkOut = ViewModel.MarkOut;
      ViewModel.CurrentTime = ViewModel.MarkIn;
    }

    /// <summary>
    /// Stops playback and detaches the tick handler so the timer no longer drives the view model
    /// after the window is gone.
    /// </summary>
    private void ToolWindow_Unloaded(object sender, RoutedEventArgs e)
    {
      if (_playTimer != null)
      {
        _playTimer.Stop();
        _playTimer.Tick -= PlayTimer_Tick;
        _playTimer = null;
      }
    }

    private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
    {
      // One SmallChange step down, clamped to Minimum; the zoom-in handler mirrors this at
      // Maximum.
      var value = ZoomSlider.Value - ZoomSlider.SmallChange;
      ZoomSlider.Value = value < ZoomSlider.Minimum ? ZoomSlider.Minimum : value;
    }

    private void ZoomInButton_Click(object sender, RoutedEventArgs e)
    {
      var value = ZoomSlider.Value + ZoomSlider.SmallChange;
      ZoomSlider.Value = value > ZoomSlider.Maximum ? ZoomSlider.Maximum : value;
    }

    /// <summary>
    /// ValueChanged can fire while InitializeComponent is still connecting named elements, so the
    /// buttons may still be null here.
    /// </summary>
    private void ZoomSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
    {
      if (ZoomInButton != null && ZoomOutButton != null)
      {
        ZoomInButton.IsEnabled = ZoomSlider.Value < ZoomSlider.Maximum;
        ZoomOutButton.IsEnabled = ZoomSlider.Value > ZoomSlider.Minimum;
      }
    }

    private void ZoomSlider_Loaded(object sender, RoutedEventArgs e)
    {
      ZoomSlider.Value = ZoomSlider.Minimum;
    }

    private void TimeBarContainer_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (ZoomInButton != null && ZoomOutButton != null)
      {
        ZoomInButton.IsEnabled = ZoomSlider.Value < ZoomSlider.Maximum;
        ZoomOutButton.IsEnabled = ZoomSlider.Value > ZoomSlider.Minimum;
      }

      // Snaps to Minimum when one more step out would pass it; with Minimum 1, SmallChange 0.5 and
      // Value 1.3, 0.8 < 1 gives Value 1.
      if (ZoomSlider.Value - ZoomSlider.SmallChange < ZoomSlider.Minimum)
      {
        ZoomSlider.Value = ZoomSlider.Minimum;
      }
    }

    /// <summary>
    /// Creates the timer once and reuses it; each call only updates the interval and starts it if
    /// it is not running.
    /// </summary>
    private void StartDragTimer(int interval)
    {
      if (_dragTimer == null)
      {
        _dragTimer = new DispatcherTimer();
        _dragTimer.Tick += DragTimer_Tick;
      }
      _dragTimer.Interval = TimeSpan.FromMilliseconds(interval);
      if (!_dragTimer.IsEnabled)
      {
        _dragTimer.Start();
      }
    }

    private void StopDragTimer()
    {
      if (_dragTimer != null)
      {
        _dragTimer.Stop();
      }
    }

    private DispatcherTimer _dragTimer;

    /// <summary>
    /// Ends the drag as soon as the left button is no longer held, releasing capture.
    /// </summary>
    private void DragTimer_Tick(object sender, EventArgs e)
    {
      if (Mouse.LeftButton != MouseButtonState.Pressed)
      {
        Mouse.Capture(null);
        StopDragTimer();
        return;
      }

      if (TimeTickGrid == null)
      {
        return;
      }

      // Subtracting the grab offset keeps the dragged element from jumping to the pointer;
      // negative positions are clamped to 0.
      double xPos = Mouse.GetPosition(TimeTickGrid).X;
      xPos -= _mouseDownDelta;
      xPos = xPos < 0 ? 0 : xPos;

      if (DoubleUtilities.AreClose(_dragStartX, xPos))
      {
        return;
      }

      long newPos = PreTrimConstant.ConvertUIWidthToTime(ViewModel.Zoom, xPos);

      // The element holding mouse capture decides which value the drag moves.
      if (TimeCursor.IsMouseCaptured)
      {
        newPos = newPos < 0 ? 0 : newPos;
        newPos = newPos > ViewModel.TotalFrameCount ? ViewModel.TotalFrameCount : newPos;
        ViewModel.CurrentTime = newPos;
      }
      else if (MarkInThumb.IsMouseCaptured)
      {
        newPos = newPos < 0 ? 0 : newPos;
        // Keeps mark-in within [0, MarkOut - 1] so at least one frame stays selected; with MarkOut
        // 100, a pointer mapping to 120 gives 99.
        newPos = newPos > ViewModel.MarkOut - 1 ? ViewModel.MarkOut - 1 : newPos;

        // VirtualMarkIn is what the mouse-up handler commits back to MarkIn.
        ViewModel.VirtualMarkIn = newPos;
        ViewModel.MarkIn = newPos;
      }
      else if (MarkOutThumb.IsMouseCaptured)
      {
        // Keeps mark-out within [MarkIn + 1, TotalFrameCount].
        newPos = newPos < ViewModel.MarkIn + 1 ? ViewModel.MarkIn + 1 : newPos;
        newPos = newPos > ViewModel.TotalFrameCount ? ViewModel.TotalFrameCount : newPos;

        ViewModel.VirtualMarkOut = newPos;
        ViewModel.MarkOut = newPos;
      }
      else
      {
        return;
      }

      // Measures the clamped position, not the raw pointer, against the viewport to choose the
      // next tick interval.
      xPos = PreTrimConstant.ConvertTimeToUIWidth(ViewModel.Zoom, newPos);
      if (xPos >= TimeBarContainer.HorizontalOffset && xPos <= TimeBarContainer.HorizontalOffset + TimeBarContainer.ViewportWidth)
      {
        StartDragTimer(SHORT_DRAG_TIME);
      }
      else
      {
        StartDragTimer(LONG_DRAG_TIME);
      }

      // Each tick scrolls only enough to bring the position to the viewport edge, so holding the
      // pointer outside keeps scrolling step by step.
      ScrollToTimeVisible(newPos);
    }

    private void MarkInThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      StopPlayback();
      Mouse.Capture((IInputElement)sender);
      _dragStartX = Mouse.GetPosition(TimeTickGrid).X;
      // Grab offset from the mark's own x position; a press at x 205 on a mark drawn at 200 gives
      // 5, so a later pointer at 305 maps to x 300.
      _mouseDownDelta = _dragStartX - PreTrimConstant.ConvertTimeToUIWidth(ViewModel.Zoom, ViewModel.MarkIn);
      StartDragTimer(SHORT_DRAG_TIME);
      e.Handled = true;
    }

    private void MarkInThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      Mouse.Capture(null);
      StopDragTimer();
      e.Handled = true;

      // Commits the last dragged position on release.
      ViewModel.MarkIn = ViewModel.VirtualMarkIn;
    }

    private void MarkOutThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      StopPlayback();
      Mouse.Capture((IInputElement)sender);
      _dragStartX = Mouse.GetPosition(TimeTickGrid).X;
      _mouseDownDelta = _dragStartX - PreTrimConstant.ConvertTimeToUIWidth(ViewModel.Zoom, ViewModel.MarkOut);
      StartDragTimer(SHORT_DRAG_TIME);
      e.Handled = true;
    }

    private void MarkOutThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      Mouse.Capture(null);
      StopDragTimer();
      e.Handled = true;

      ViewModel.MarkOut = ViewModel.VirtualMarkOut;
    }

    private DispatcherTimer _playTimer;

    private void PlayPause_Click(object sender, RoutedEventArgs e)
    {
      if (_playTimer != null && _playTimer.IsEnabled)
      {
        StopPlayback();
        return;
      }

      // Playing from the end first rewinds to frame 0.
      if (ViewModel.CurrentTime >= ViewModel.TotalFrameCount)
      {
        ViewModel.CurrentTime = 0;
      }

      if (_playTimer == null)
      {
        _playTimer = new DispatcherTimer();
        _playTimer.Tick += PlayTimer_Tick;
      }

      // Falls back to 25 fps when the timeline rate is not positive; 25 fps gives a 40 ms tick.
      double frameRate = ViewModel.TimelineFrameRate > 0 ? ViewModel.TimelineFrameRate : 25;
      _playTimer.Interval = TimeSpan.FromMilliseconds(1000 / frameRate);
      _playTimer.Start();
      PlayPause.Content = FindResource("PauseButtonContent");
    }

    private void PlayTimer_Tick(object sender, EventArgs e)
    {
      // Reaching the last frame stops playback and rewinds the cursor to 0.
      if (ViewModel.CurrentTime >= ViewModel.TotalFrameCount)
      {
        StopPlayback();
        ViewModel.CurrentTime = 0;
      }
      else
      {
        ViewModel.CurrentTime += 1;
        ScrollToTimeVisible(ViewModel.CurrentTime);
      }
    }

    private void StopPlayback()
    {
      if (_playTimer != null)
      {
        _playTimer.Stop();
      }

      // The button is reset to its play content even when no timer was ever created.
      PlayPause.Content = FindResource("PlayButtonContent");
    }

    private double _mouseDownDelta;
    private double _dragStartX;

    private void TimeCursor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      StopPlayback();
      Mouse.Capture((IInputElement)sender);
      _dragStartX = Mouse.GetPosition(TimeTickGrid).X;
      _mouseDownDelta = _dragStartX - PreTrimConstant.ConvertTimeToUIWidth(ViewModel.Zoom, ViewModel.CurrentTime);
      StartDragTimer(SHORT_DRAG_TIME);
      e.Handled = true;
    }

    private void TimeCursor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      Mouse.Capture(null);
      StopDragTimer();
      e.Handled = true;
    }

    /// <summary>
    /// A click on the tick grid jumps the cursor there directly, without a grab offset, clamped to
    /// [0, TotalFrameCount].
    /// </summary>
    private void TimeTickGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      StopPlayback();
      double xPos = Mouse.GetPosition(TimeTickGrid).X;
      long newPos = PreTrimConstant.ConvertUIWidthToTime(ViewModel.Zoom, xPos);
      newPos = newPos < 0 ? 0 : newPos;
      newPos = newPos > ViewModel.TotalFrameCount ? ViewModel.TotalFrameCount : newPos;
      ViewModel.CurrentTime = newPos;
    }

    private void MarkInBtn_Click(object sender, RoutedEventArgs e)
    {
      ViewModel.CurrentTime = ViewModel.MarkIn;
      ScrollToTimeVisible(ViewModel.CurrentTime);
    }

    private void PreviousFrame_Click(object sender, RoutedEventArgs e)
    {
      // Frame stepping stays within [0, TotalFrameCount].
      if (ViewModel.CurrentTime <= 0)
      {
        return;
      }

      ViewModel.CurrentTime -= 1;
      ScrollToTimeVisible(ViewModel.CurrentTime);
    }

    private void NextFrame_Click(object sender, RoutedEventArgs e)
    {
      if (ViewModel.CurrentTime >= ViewModel.TotalFrameCount)
      {
        return;
      }

      ViewModel.CurrentTime += 1;
      ScrollToTimeVisible(ViewModel.CurrentTime);
    }

    private void MarkOutBtn_Click(object sender, RoutedEventArgs e)
    {
      ViewModel.CurrentTime = ViewModel.MarkOut;
      ScrollToTimeVisible(ViewModel.CurrentTime);
    }

    private void SetMarkIn_Click(object sender, RoutedEventArgs e)
    {
      // A cursor before mark-out becomes the new mark-in. At or after mark-out, mark-in goes to
      // MarkOut - 1 and the cursor follows; with MarkOut 50 and cursor 70, both become 49. A
      // negative cursor, or MarkOut 0, changes nothing.
      if (ViewModel.CurrentTime >= 0 && ViewModel.CurrentTime < ViewModel.MarkOut)
      {
        ViewModel.MarkIn = ViewModel.CurrentTime;
      }
      else if (ViewModel.CurrentTime >= 0 && ViewModel.CurrentTime >= ViewModel.MarkOut && ViewModel.MarkOut >= 1)
      {
        ViewModel.MarkIn = ViewModel.MarkOut - 1;
        ViewModel.CurrentTime = ViewModel.MarkIn;
      }

      ScrollToTimeVisible(ViewModel.CurrentTime);
    }

    private void SetMarkOut_Click(object sender, RoutedEventArgs e)
    {
      // Mirror of SetMarkIn: with MarkIn 30 and cursor 10, mark-out and cursor become 31, provided
      // MarkIn is below TotalFrameCount.
      if (ViewModel.CurrentTime >= 0 && ViewModel.CurrentTime > ViewModel.MarkIn)
      {
        ViewModel.MarkOut = ViewModel.CurrentTime;
      }
      else if (ViewModel.CurrentTime >= 0 && ViewModel.CurrentTime <= ViewModel.MarkIn && ViewModel.MarkIn < ViewModel.TotalFrameCount)
      {
        ViewModel.MarkOut = ViewModel.MarkIn + 1;
        ViewModel.CurrentTime = ViewModel.MarkOut;
      }

      ScrollToTimeVisible(ViewModel.CurrentTime);
    }

    /// <summary>
    /// Leaves visible times alone; otherwise scrolls so the time sits at the nearer edge. With
    /// offset 0, viewport 500 and x 800, the new offset is 300.
    /// </summary>
    internal void ScrollToTimeVisible(long time)
    {
      double xPos = PreTrimConstant.ConvertTimeToUIWidth(ViewModel.Zoom, time);
      if (xPos >= TimeBarContainer.HorizontalOffset && xPos <= TimeBarContainer.HorizontalOffset + TimeBarContainer.ViewportWidth)
      {
        return;
      }

      if (xPos < TimeBarContainer.HorizontalOffset)
      {
        TimeBarContainer.ScrollToHorizontalOffset(xPos);
      }
      else
      {
        TimeBarContainer.ScrollToHorizontalOffset(xPos - TimeBarContainer.ViewportWidth);
      }
    }

    /// <summary>
    /// Cut type changes only if the warning dialog returns true, but this dialog closes with true
    /// either way.
    /// </summary>
    private void OnOK(object sender, RoutedEventArgs e)
    {
      StopPlayback();

      if (ViewModel != null && ViewModel.ShouldPopWarning)
      {
        PreTrimWarnDlg dialog = new PreTrimWarnDlg(this);
        dialog.ShowDialog();
        if (dialog.DialogResult == true)
        {
          ViewModel.TrimCutType = dialog.CutType;
        }
      }

      this.DialogResult = true;
    }

    private void ToolWindow_KeyDown(object sender, KeyEventArgs e)
    {
      // Enter inside a text box only clears keyboard focus and is marked handled, so it goes no
      // further.
      if (e.Key == Key.Return && Keyboard.FocusedElement is TextBox)
      {
        Keyboard.ClearFocus();
        e.Handled = true;
      }
    }

    private void ToolWindow_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // Clicking anywhere else in the window takes keyboard focus away from a text box.
      if (Keyboard.FocusedElement is TextBox)
      {
        Keyboard.ClearFocus();
      }
    }
  }
}
