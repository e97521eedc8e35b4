/*
 * Runs an external detection pass (ad spotting or music grabbing) over one clip, shows its
 * progress, and lets the user preview the clip and drag mark-in and mark-out handles. The
 * constructor picks the view model from the detection type and resets detection. Start_Click
 * starts the pass and a polling timer, and OnTimer advances the work until it finishes and then
 * collects the results. Playback positions go from clip-relative frame counts to source timestamps
 * in Seek, and back again in the PositionChanged handler. Unloading stops the timer and any
 * running pass, then releases the player.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// Interaction logic for AdDetectDlg.xaml
	/// </summary>
	public partial class AdDetectDlg : ToolWindow
	{
		/// <summary>
		/// Either an AdDetectViewModel or a MusicDetectViewModel, chosen in the constructor; it is
		/// also the window's DataContext.
		/// </summary>
		private DetectViewModel _adDetectViewModel;
		/// <summary>
		/// Polling timer; SetupTimer creates a new instance on each start of detection.
		/// </summary>
		private DispatcherTimer _timer;
		private string _fileName = String.Empty;

		/// <summary>
		/// Placeholder only; the constructor replaces it with the clip passed in.
		/// </summary>
		private ClipInfo _clipInfo = new ClipInfo {StartTime = 0, Duration = 0};
		/// <summary>
		/// Set when polling sees detection complete and cleared on each start; OKButton_Click
		/// closes the dialog only while this is true.
		/// </summary>
		private bool _isFinished;
		/// <summary>
		/// Slider value when a background drag began; bgThumb_DragDelta measures the drag from this
		/// value.
		/// </summary>
		private double _startValue;

		/// <summary>
		/// Drag polling interval in milliseconds, used by both mark thumbs.
		/// </summary>
		internal const int SHORT_DRAG_TIME = 15;

		private DispatcherTimer _dragTimer;
		/// <summary>
		/// Pixel distance between the press point and the thumb's own position, so the thumb does
		/// not jump to the cursor when a drag starts.
		/// </summary>
		private double _mouseDownDelta;
		private double _dragStartX;

		private long _leftOffset;
		private ExtDetectionType _detectType;

		public AdDetectDlg(ExtDetectionType detectType, AssetId assetId, string fileName, ClipInfo itemInfo, int thumbnailWidth, int thumbnailHeight)
		{
			_fileName = fileName;
			_clipInfo = itemInfo;
			// The clip start on the source timeline. Seek adds it and the PositionChanged
			// handler subtracts it, so the view model only ever sees times relative to the clip.
			_leftOffset = _clipInfo.StartTime;
			_detectType = detectType;
			// Any detection type other than the asset spotter gets the music view model.
			if (detectType == ExtDetectionType.ExtDetectionTypeAssetSpotter)
			{
				this.Title = Strings.GetString("EditingUI.DetectMenuAdSpotter");
				_adDetectViewModel = new AdDetectViewModel(assetId, fileName,thumbnailWidth, thumbnailHeight, _leftOffset, _clipInfo.Duration);
			}
			else
			{
				this.Title = Strings.GetString("EditingUI.DetectMenuMusicGrabber");
				_adDetectViewModel = new MusicDetectViewModel(assetId, fileName, thumbnailWidth, thumbnailHeight, _leftOffset, _clipInfo.Duration);
			}

			// Set before InitializeComponent so the XAML bindings find the view model as soon as
			// they are created.
			this.DataContext = _adDetectViewModel;
			InitializeComponent();

			Owner = AppSolution.MainWindow;

			var reslutCount = 0.0;
			var isDetectFinish = false;
            // Reset call with combine set to -1; the progress and finish values it returns are not
            // used.
            AMCMethods.ExpressFunc.DoDetection(_detectType, ExMediaDetectionOperation.ExMediaDetectionReset, _fileName, -1, _clipInfo, -1, _adDetectViewModel.Sensitivity, ref reslutCount, ref isDetectFinish);
		}

		public DetectViewModel ViewModel
		{
			get
			{
				return _adDetectViewModel;
			}
		}

		#region Timer

		private void SetupTimer()
		{
			_timer = new DispatcherTimer();
			// Detection progress is polled every 0.4 seconds.
			_timer.Interval = TimeSpan.FromSeconds(0.4);

			StartTimer();
		}

		private void StartTimer()
		{
			// StopTimer removes this handler again, so one timer never carries a stale
			// subscription.
			_timer.Tick += OnTimer;
			_timer.Start();
		}

		private void StopTimer()
		{
			_timer.Stop();
			_timer.Tick -= OnTimer;
		}

		private void OnTimer(object sender, object e)
		{
			var result = 0.0;
			var detectFinish = false;
			// Once the view model reports the pass finished, no further DoWork call is made.
			if (!_adDetectViewModel.IsDetectFinish)
			{
				// The native call takes the combine option as 1 or -1 rather than as a bool.
				var combine = _adDetectViewModel.IsCombine ? 1 : -1;
                AMCMethods.ExpressFunc.DoDetection(_detectType, ExMediaDetectionOperation.ExMediaDetectionDoWork, _fileName, -1, _clipInfo, combine,
												  _adDetectViewModel.Sensitivity, ref result, ref detectFinish);
			}

			// Completion comes from either the native finish flag or the view model. Results are
			// fetched, FinishDetect runs only if the view model has not finished yet, polling
			// stops and the button goes back to Start.
			if (detectFinish || _adDetectViewModel.IsDetectFinish)
			{
                _adDetectViewModel.DetectResults = AMCMethods.ExpressFunc.GetDetectionResult(_detectType);

				if (!_adDetectViewModel.IsDetectFinish)
				{
					_adDetectViewModel.FinishDetect();
				}
				StopTimer();
				_isFinished = true;
				_adDetectViewModel.IsRunning = false;

				Start.Content = Strings.GetString("EditingUI.Start");
			}
			else
			{
				// While detection runs, the value DoWork returns is shown as progress.
				_adDetectViewModel.DetectProgress = result;
			}
		}

		public bool IsCombine()
		{
			return _adDetectViewModel.IsCombine;
		}
		#endregion

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			if (_isFinished)
			{	
				this.DialogResult = true;
				Close();
			}
		}

		/// <summary>
		/// One button toggles between starting and stopping detection, based on IsRunning.
		/// </summary>
		private void Start_Click(object sender, RoutedEventArgs e)
		{
			if (!_adDetectViewModel.IsRunning)
			{
                var result = 0.0;
                var detectFinish = false;
                _adDetectViewModel.StartDetect();
                var combine = _adDetectViewModel.IsCombine ? 1 : -1;
                AMCMethods.ExpressFunc.DoDetection(_detectType, ExMediaDetectionOperation.ExMediaDetectionStart, _fileName, -1, _clipInfo, combine,
                                                  _adDetectViewModel.Sensitivity, ref result, ref detectFinish);

				// Polling begins only after the Start operation has been issued.
				SetupTimer();
				_adDetectViewModel.IsRunning = true;
				_adDetectViewModel.StatusDescription = Strings.GetString("idsDetecting");
				_isFinished = false;

				Start.Content = Strings.GetString("EditingUI.ToolTipStop");
			}
			else
			{
				// The timer stops first, so no DoWork tick can run after the Stop operation.
				StopTimer();
                var result = 0.0;
                var detectFinish = false;

                var combine = _adDetectViewModel.IsCombine ? 1 : -1;
                AMCMethods.ExpressFunc.DoDetection(_detectType, ExMediaDetectionOperation.ExMediaDetectionStop, _fileName, -1, _clipInfo, combine,
                                                  _adDetectViewModel.Sensitivity, ref result, ref detectFinish);

				// _isFinished stays false after a manual stop, so OK still does nothing until a
				// later pass completes.
				_adDetectViewModel.DetectProgress = 0;
				Start.Content = Strings.GetString("EditingUI.Start");
				_adDetectViewModel.IsRunning = false;
			}
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			Close();
		}

		private void SetMarkIn_Click(object sender, RoutedEventArgs e)
		{
			_adDetectViewModel.SetCurrentTimeAsMarkIn();
		}

		private void SetMarkOut_Click(object sender, RoutedEventArgs e)
		{
			_adDetectViewModel.SetCurrentTimeAsMarkOut();
		}

		private void Stop_Click(object sender, RoutedEventArgs e)
		{
			Seek(0);
		}

		private void PlayPause_Click(object sender, RoutedEventArgs e)
		{
			if (ViewModel.PlaybackState == PlaybackState.Running)
			{
				PlaybackWnd.Pause();
			}
			else
			{
				PlaybackWnd.Play();
			}
		}

		private void ToolWindow_Loaded(object sender, RoutedEventArgs e)
		{
			MarkInThumb.ToolTip = Strings.GetString("idsToolTipMarkInThumb").Replace("\\n", "\r\n");
			MarkOutThumb.ToolTip = Strings.GetString("idsToolTipMarkOutThumb").Replace("\\n", "\r\n");

			_adDetectViewModel.SetPlayer(PlaybackWnd);
			// The source is limited to the clip, from its start to start plus duration.
			PlaybackWnd.OpenSource(PlayBackSource.CreateAVSource(_fileName, ViewModel.AudioStreamIndex, _clipInfo.StartTime, _clipInfo.StartTime+_clipInfo.Duration, ViewModel.VideoFrameStruct == FrameStruct.FieldBased, false));
			PlaybackWnd.EventHappened += new EventHandler<PlaybackEventArgs>(PlaybackWnd_EventHappened);
			// Frame 0 is the clip start, because Seek adds _leftOffset.
			Seek(0);
		}

		private void ToolWindow_Unloaded(object sender, RoutedEventArgs e)
		{
			// _timer stays null until Start has been clicked at least once.
			if (_timer != null && _timer.IsEnabled)
			{
				StopTimer();
			}

			// Closing the window during a pass sends Stop so the native detection does not keep
			// running.
			if (_adDetectViewModel.IsRunning)
			{
                var result = 0.0;
                var detectFinish = false;
                var combine = _adDetectViewModel.IsCombine ? 1 : -1;
                AMCMethods.ExpressFunc.DoDetection(_detectType, ExMediaDetectionOperation.ExMediaDetectionStop, _fileName, -1, _clipInfo, combine,
                                                  _adDetectViewModel.Sensitivity, ref result, ref detectFinish);
			}

			// A new delegate instance still unsubscribes, because delegates compare equal when
			// their target and method match.
			PlaybackWnd.EventHappened -= new EventHandler<PlaybackEventArgs>(PlaybackWnd_EventHappened);
			PlaybackWnd.Close();
		}

		private void CurrentTimeChanged(object sender, EventArgs e)
		{
			Seek(ViewModel.CurrentTime);
		}

		private void PlayerSlider_Loaded(object sender, RoutedEventArgs e)
		{
			Slider slider = PlayerSlider;
			if (slider != null)
			{
				// BackgroundThumb is looked up in the slider's template; if it is missing,
				// click-to-seek on the track is never wired.
				Thumb bgThumb = slider.FindChildByName("BackgroundThumb") as Thumb;
				if (bgThumb != null)
				{
					bgThumb.DragStarted += bgThumb_DragStarted;
					bgThumb.DragDelta += bgThumb_DragDelta;
					bgThumb.DragCompleted += bgThumb_DragCompleted;
				}
			}
		}

		private void bgThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			Slider slider = PlayerSlider;
			if (slider != null)
			{
				Thumb thumb = slider.FindChildByName("SliderThumb") as Thumb;
				if (thumb != null)
				{
					if (ViewModel.PlaybackState == PlaybackState.Running)
						PlaybackWnd.Pause();

					double mousePosX = Mouse.GetPosition(thumb).X;
					// A press outside the slider's own thumb first jumps there and drags from that
					// point; a press on the thumb drags from the current value.
					if (mousePosX < 0 || mousePosX > thumb.ActualWidth)
					{
						_startValue = StartSeek();
					}
					else
						_startValue = slider.Value;
				}
			}
		}

		private double StartSeek()
		{
			var slider = PlayerSlider;

			// convert mouse position to slider value
			var mousePos = Mouse.GetPosition(slider).X;
			// Pixels become slider units; for example, 150 px on a 300 px wide slider with Maximum
			// 1000 gives 500.
			mousePos = mousePos / slider.ActualWidth * slider.Maximum;

			// Floored and clamped to the range PlaybackStart to PlaybackEnd.
			long newPosition = Convert.ToInt64(Math.Max(ViewModel.PlaybackStart, Math.Min(Math.Floor(mousePos),
												  ViewModel.PlaybackEnd)));
			Seek(newPosition);
			return newPosition;
		}

		private void bgThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			var slider = PlayerSlider;

			var val = e.HorizontalChange;
			// convert mouse position to slider value
			val = val / slider.ActualWidth * slider.Maximum;
			
			// HorizontalChange is cumulative since the drag began, so it is added to the start
			// value rather than to the last position.
			val += _startValue;

			long newPosition = Convert.ToInt64(Math.Max(ViewModel.PlaybackStart, Math.Min(Math.Floor(val),
																						 ViewModel.PlaybackEnd)));
			Seek(newPosition);
		}

		private void bgThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
		}

		private void Seek(long time)
		{
			// Callers pass clip-relative frame counts; these become durations at the timeline
			// frame rate and are then shifted onto the source timeline.
			long newTimestamp = SelleVan.Common.RefTime.FrameCountToDuration(time, ViewModel.TimelineFrameRate);
			PlaybackWnd.Seek(newTimestamp + _leftOffset, true);
		}

		void PlaybackWnd_EventHappened(object sender, PlaybackEventArgs e)
		{
			if (e.Event == PlaybackEvent.StateChanged)
			{
				PlaybackState state = (PlaybackState) e.Data;
				ViewModel.PlaybackState = state;
			}
			else if (e.Event == PlaybackEvent.PositionChanged)
			{
				// The reverse of Seek; the result is clamped to the range 0 to PlaybackEnd.
				long timestamp = SelleVan.Common.RefTime.DurationToFrameCount((long) e.Data - _leftOffset, ViewModel.TimelineFrameRate);
				timestamp = timestamp >= 0 ? timestamp : 0;
				timestamp = timestamp <= ViewModel.PlaybackEnd ? timestamp : ViewModel.PlaybackEnd;

				ViewModel.UpdateCurrentTime(timestamp);

				// Playback pauses on reaching the end of the clip range, not only when the media
				// ends.
				if (timestamp >= ViewModel.PlaybackEnd && ViewModel.PlaybackState == PlaybackState.Running)
				{
					PlaybackWnd.Pause();
				}

			}
			else if (e.Event == PlaybackEvent.MediaEnded)
			{
				if (ViewModel.PlaybackState == PlaybackState.Running)
					PlaybackWnd.Pause();
			}
		}

		private void MarkInThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (ViewModel.PlaybackState != PlaybackState.Paused)
				PlaybackWnd.Pause();

			// Capture keeps mouse input on the thumb and lets DragTimer_Tick tell which thumb is
			// being dragged.
			Mouse.Capture(sender as UIElement);

			_dragStartX = Mouse.GetPosition(TimeTickGrid).X;
			// For example, width 500, TotalDuration 1000 and MarkIn 200 place the thumb at 100 px;
			// a press at 104 px gives a delta of 4.
			_mouseDownDelta = _dragStartX - TimeTickGrid.ActualWidth / ViewModel.TotalDuration * ViewModel.MarkIn;

			// Dragging is driven by a timer that polls the mouse, not by MouseMove events.
			StartDragTimer(SHORT_DRAG_TIME);

			e.Handled = true;
		}


		private void MarkInThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Mouse.Capture(null);
			StopDragTimer();

			e.Handled = true;

			// On release, playback returns to the current time and the view model applies the new
			// mark to the selected item.
			Seek(ViewModel.CurrentTime);
			ViewModel.SetSelectedItemMarkIn();
		}

		void StartDragTimer(int interval)
		{
			// Created once with one handler; later calls only change the interval and start it if
			// stopped.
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

		void StopDragTimer()
		{
			if (_dragTimer != null)
			{
				_dragTimer.Stop();
			}
		}

		private void DragTimer_Tick(object sender, EventArgs e)
		{
			// If the button was released without a MouseLeftButtonUp reaching the thumb, the drag
			// ends here.
			if (Mouse.LeftButton!=MouseButtonState.Pressed)
			{
				Mouse.Capture(null);
				StopDragTimer();
				return;
			}
			if (TimeTickGrid == null)
				return;

			double mousePos = Mouse.GetPosition(TimeTickGrid).X;
			mousePos -= _mouseDownDelta;
			mousePos = mousePos < 0 ? 0 : mousePos;

			if (DoubleUtilities.AreClose(_dragStartX, mousePos))
				return;

			// Pixels become time; for example, TotalDuration 1000 over 500 px at x = 150 gives
			// 300.
			var pixelTime = (long)(ViewModel.TotalDuration / TimeTickGrid.ActualWidth * mousePos);

			if (MarkInThumb.IsMouseCaptured)
			{
				pixelTime = pixelTime < 0 ? 0 : pixelTime;
				// MarkIn stays between 0 and MarkOut minus 1, so the two marks never meet.
				pixelTime = pixelTime > ViewModel.MarkOut - 1 ? ViewModel.MarkOut - 1 : pixelTime;

				ViewModel.MarkIn = pixelTime;

				Seek(pixelTime);
			}
			else if (MarkOutThumb.IsMouseCaptured)
			{
				// MarkOut stays between MarkIn plus 1 and TotalDuration.
				pixelTime = (pixelTime < ViewModel.MarkIn + 1) ? ViewModel.MarkIn + 1 : pixelTime;
				pixelTime = pixelTime > ViewModel.TotalDuration ? ViewModel.TotalDuration : pixelTime;

				ViewModel.MarkOut = pixelTime;

				Seek(pixelTime);
			}


		}


		private void MarkOutThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (ViewModel.PlaybackState != PlaybackState.Paused)
				PlaybackWnd.Pause();

			Mouse.Capture(sender as UIElement);

			_dragStartX = Mouse.GetPosition(TimeTickGrid).X;
			// Same offset as for mark-in, measured from MarkOut's pixel position.
			_mouseDownDelta = _dragStartX - TimeTickGrid.ActualWidth / ViewModel.TotalDuration * ViewModel.MarkOut;

			StartDragTimer(SHORT_DRAG_TIME);

			e.Handled = true;
		}

		private void MarkOutThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Mouse.Capture(null);
			StopDragTimer();

			e.Handled = true;

			Seek(ViewModel.CurrentTime);
			ViewModel.SetSelectedItemMarkOut();
		}

		private void AbortExportBtn_Click(object sender, RoutedEventArgs e)
		{
			// Only the music view model can abort exporting; for the ad spotter the click does
			// nothing.
			if (_adDetectViewModel is MusicDetectViewModel)
				(_adDetectViewModel as MusicDetectViewModel).AbortExporting();
		}
	}
}
