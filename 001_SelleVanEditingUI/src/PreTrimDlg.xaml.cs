/*
 * Hosts a WPF dialog for previewing a media asset and choosing a trim range as frame numbers: mark
 * in, mark out and a current position, all kept on the view model in DataContext. Every seek turns
 * a frame count into a duration with RefTime before it reaches a playback window, and PlaybackWnd
 * reports state and position back through PlaybackWnd_EventHappened. Dragging the cursor, mark or
 * range thumbs captures the mouse on press, then a DispatcherTimer polls the pointer, clamps the
 * frame it maps to and writes it to the view model until release, when the dragged virtual marks
 * are committed. The wheel thumb jogs frame by frame inside its width and shuttles at a fixed
 * speed ratio when dragged past either edge. Loaded opens the playback source or grabs a still
 * picture, and Unloaded closes the windows and disposes the view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using SelleVan.Common;
using SelleVan.Preview.Interface;
using SelleVan.AssetsManager.Frame;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// Interaction logic for PreTrimDlg.xaml
	/// </summary>
	public partial class PreTrimDlg
	{
		#region Fields

		/// <summary>
		/// Reads DataContext afresh on each access, so it yields null when DataContext is not a
		/// PreTrimViewModel; most handlers use it without a null check.
		/// </summary>
		PreTrimViewModel ViewModel
		{
			get
			{
				return DataContext as PreTrimViewModel;
			}
		}

		/// <summary>
		/// Shuttle speed ratios, picked by how many LargeChangePixel steps the mouse is beyond the
		/// wheel edge and negated when it is past the left edge; the index is capped at the last
		/// entry.
		/// </summary>
		List<double> _shuttleValues = new List<double> { 2.0, 4.0, 8.0, 16.0, 32.0 };
		/// <summary>
		/// Frame at which the current jog began; each DragDelta adds its pixel change, converted to
		/// frames, to this value.
		/// </summary>
		long _startWheelValue = 0;
		/// <summary>
		/// Timer intervals in milliseconds: the short one while the dragged point is inside the
		/// visible time bar, the long one when it lies outside, which slows auto-scrolling.
		/// </summary>
		internal const int SHORT_DRAG_TIME = 15;
		internal const int LONG_DRAG_TIME = 200;
		/// <summary>
		/// Smallest frame gap that SetMarkIn_Click and SetMarkOut_Click enforce between the two
		/// marks.
		/// </summary>
		const long MIN_MARKIN_MARKOUT_INTERVAL = 1;
		/// <summary>
		/// Bounds for the size at which a still picture is grabbed in ToolWindow_Loaded.
		/// </summary>
		const int MAX_PICTURE_WIDTH = 1600;
		const int MAX_PICTURE_HEIGHT = 1200;
		private DispatcherTimer _dragTimer = null;
		double _mouseDownDelta = 0.0; //the delta between mousedown location and position according to time
		double _dragStartX = 0.0; //the mouse started drag position
		/// <summary>
		/// Set while playback runs at a shuttle ratio; the next jog step uses it to rebase
		/// _startWheelValue on the frame playback reached, and position events use it to turn the
		/// wheel.
		/// </summary>
		bool _isShuttled = false;

		#endregion

		#region Ctor

		/// <summary>
		/// Seamless music opens at its minimum size and cannot be resized; any other use restores
		/// the size saved by ToolWindow_SizeChanged.
		/// </summary>
		public PreTrimDlg(PreTrimViewModel viewModel)
		{
			InitializeComponent();
			DataContext = viewModel;
			Owner = AppSolution.MainWindow;
			if (viewModel.IsSeamlessMusic)
			{
				ResizeMode = System.Windows.ResizeMode.NoResize;
				HasResizeBorder = false;
				Width = MinWidth;
				Height = MinHeight;
			}
			else
			{
				Width = AppSolution.Configuration.Preview.PretrimWidth;
				Height = AppSolution.Configuration.Preview.PretrimHeight;
			}
		}

		#endregion

		#region EventHandlers

		/// <summary>
		/// Within the thumb's width the drag jogs by frames; outside it, it shuttles playback in
		/// that direction.
		/// </summary>
		void WheelThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			WheelThumb Thumb = sender as WheelThumb;
			if (Thumb == null)
				return;

			double x = Mouse.GetPosition(Thumb).X;
			if (x >= 0 && x <= Thumb.ActualWidth)
			{
				// Pixels become frames by rounding; with SmallChangePixel 5, a change of 23 pixels
				// gives Math.Round(4.6) = 5 frames.
				long HDelta = Convert.ToInt32(Math.Round(e.HorizontalChange / Thumb.SmallChangePixel));
				// After a shuttle, playback has moved CurrentTime, so the start is rebased so that
				// start + HDelta equals the current frame and jogging continues from there.
				if (_isShuttled)
				{
					_startWheelValue = ViewModel.CurrentTime - HDelta;
					_isShuttled = false;
				}
				long Value = _startWheelValue + HDelta;
				// The jog is ignored when it would leave 0..TotalFrameCount or land on the frame
				// already shown.
				if (Value >= 0 && Value <= ViewModel.TotalFrameCount && Value != ViewModel.CurrentTime)
				{
					Seek(Value);
					ViewModel.CurrentTime = Value;
					Thumb.Move(HDelta);
				}
			}
			else
			{
				// Offset is the signed distance beyond the nearest edge, negative on the left.
				double Offset = 0.0;
				if (x < 0.0)
				{
					Offset = x;
				}
				else
				{
					Offset = x - Thumb.ActualWidth;
				}

				int s = Offset < 0.0 ? -1 : 1;
				// Example: with LargeChangePixel 20, 50 pixels right gives index 2 and ratio 8.0;
				// 130 pixels gives 6, capped to 4, so 32.0; 10 pixels left gives index 0 and ratio
				// -2.0.
				int i = Convert.ToInt32(Math.Floor(Math.Abs(Offset) / Thumb.LargeChangePixel));
				i = Math.Min(i, _shuttleValues.Count - 1);
				double Ratio = _shuttleValues[i] * s;
				// Because && binds tighter than ||, this stops forward shuttling at the last frame
				// and backward shuttling at frame 0.
				if (ViewModel.CurrentTime >= ViewModel.TotalFrameCount && Ratio >= 0
					|| ViewModel.CurrentTime <= 0 && Ratio <= 0)
				{
					return;
				}
				_isShuttled = true;
				// Sound is muted while shuttling; DragCompleted restores volume 1.
				PlaybackWnd.Volume = 0;
				// Playback restarts if it was not running, or after a pause when the ratio
				// changes, because the new SpeedRatio is set while paused.
				bool b = ViewModel.PlaybackState != Common.PlaybackState.Running;
				if (PlaybackWnd.SpeedRatio != Ratio)
				{
					PlaybackWnd.Pause();
					b = true;
					PlaybackWnd.SpeedRatio = Ratio;
				}
				if (b)
				{
					PlaybackWnd.Play();
				}
			}
		}

		/// <summary>
		/// Capturing the mouse keeps drag events coming once the pointer leaves the thumb, which
		/// the shuttle mode depends on.
		/// </summary>
		void WheelThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			Mouse.Capture(sender as IInputElement);
			if (ViewModel.PlaybackState == Common.PlaybackState.Running)
			{
				PlaybackWnd.Pause();
			}
			_startWheelValue = ViewModel.CurrentTime;
		}

		/// <summary>
		/// Ends jog or shuttle: records an analytics event, releases the mouse, pauses and resets
		/// volume, speed and the shuttle flag.
		/// </summary>
		void WheelThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			GAnalyticsHelper.Instance.TrackEvent("Level 4", "Jog / Shuttle", "General", "Editing screen");

			Mouse.Capture(null);
			if (ViewModel.PlaybackState != Common.PlaybackState.Paused)
			{
				PlaybackWnd.Pause();
			}
			PlaybackWnd.Volume = 1;
			PlaybackWnd.SpeedRatio = 1;
			_isShuttled = false;
		}

		/// <summary>
		/// Steps zoom down by SmallChange but not below Minimum.
		/// </summary>
		private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
		{
			var v = ZoomSlider.Value - ZoomSlider.SmallChange;
			ZoomSlider.Value = v < ZoomSlider.Minimum ? ZoomSlider.Minimum : v;
		}

		/// <summary>
		/// Steps zoom up by SmallChange but not above Maximum.
		/// </summary>
		private void ZoomInButton_Click(object sender, RoutedEventArgs e)
		{
			var v = ZoomSlider.Value + ZoomSlider.SmallChange;
			ZoomSlider.Value = v > ZoomSlider.Maximum ? ZoomSlider.Maximum : v;
		}

		/// <summary>
		/// Enables each zoom button only while the slider can still move that way, then recentres
		/// the view on the current frame.
		/// </summary>
		private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (ZoomInButton != null && ZoomInButton != null)
			{
				ZoomInButton.IsEnabled = ZoomSlider.Value < ZoomSlider.Maximum;
				ZoomOutButton.IsEnabled = ZoomSlider.Value > ZoomSlider.Minimum;
			}
			ScrollKeepHorizontalMiddle();
		}

		private void ZoomSlider_Loaded(object sender, RoutedEventArgs e)
		{
			ZoomSlider.Value = ZoomSlider.Minimum;
		}

		private void TimeBarContainer_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (ZoomInButton != null && ZoomInButton != null)
			{
				ZoomInButton.IsEnabled = ZoomSlider.Value < ZoomSlider.Maximum;
				ZoomOutButton.IsEnabled = ZoomSlider.Value > ZoomSlider.Minimum;
			}
			// A value within one SmallChange of Minimum is snapped to Minimum.
			if (ZoomSlider.Value - ZoomSlider.SmallChange < ZoomSlider.Minimum)
				ZoomSlider.Value = ZoomSlider.Minimum;
			else //to sync scroll bar in time bar
				ZoomSlider.Value = ZoomSlider.Value;
		}

		#region Drag Time Cursor

		/// <summary>
		/// Creates one timer with one Tick handler on first use; later calls only change the
		/// interval and start it if stopped, so calling this from DragTimer_Tick adds no second
		/// handler.
		/// </summary>
		private void StartDragTimer(int interval)
		{
			if (_dragTimer == null)
			{
				_dragTimer = new DispatcherTimer();
				_dragTimer.Tick += new EventHandler(DragTimer_Tick);
			}
			_dragTimer.Interval = TimeSpan.FromMilliseconds(interval);
			if (!_dragTimer.IsEnabled)
			{
				_dragTimer.Start();
			}
		}

		/// <summary>
		/// Does nothing if no drag has created the timer yet.
		/// </summary>
		private void StopDragTimer()
		{
			if (_dragTimer != null)
			{
				_dragTimer.Stop();
			}
		}

		/// <summary>
		/// Polls the pointer during a thumb drag; the captured element decides which value moves.
		/// </summary>
		private void DragTimer_Tick(object sender, EventArgs e)
		{
			// Once the left button is up the drag ends here even if no button-up handler ran.
			if (Mouse.LeftButton != MouseButtonState.Pressed)
			{
				Mouse.Capture(null);
				StopDragTimer();
				return;
			}

			if (TimeTickGrid == null)
				return;

			// The press offset is removed so the thumb does not jump to the pointer, and positions
			// left of the grid count as 0.
			double x = Mouse.GetPosition(TimeTickGrid).X;
			x -= _mouseDownDelta;
			x = x < 0 ? 0 : x;

			// Skips the tick while the pointer has not moved from where the drag began.
			if (Common.DoubleUtilities.AreClose(_dragStartX, x))
				return;

			//covert to time
			long time = PreTrimConstant.ConvertUIWidthToTime(ViewModel.Zoom, x);  //Use 'Zoom' rather than 'Unit' here

			//Move thumb
			if (TimeCursor.IsMouseCaptured)
			{
				// The time cursor is clamped to 0..TotalFrameCount before it is written and
				// seeked.
				time = time < 0 ? 0 : time;
				time = time > ViewModel.TotalFrameCount ? ViewModel.TotalFrameCount : time;
				ViewModel.CurrentTime = time;
				Seek(ViewModel.CurrentTime);
			}
			else if (MarkInThumb.IsMouseCaptured)
			{
				// Mark in stays in 0..MarkOut-1; with MarkOut 100, dragging to frame 140 gives 99.
				time = time < 0 ? 0 : time;
				time = time > ViewModel.MarkOut - 1 ? ViewModel.MarkOut - 1 : time;
				ViewModel.VirtualMarkIn = time;
				ViewModel.MarkIn = time;
				Seek(time);
			}
			else if (MarkOutThumb.IsMouseCaptured)
			{
				// Mark out stays in MarkIn+1..TotalFrameCount.
				time = time < ViewModel.MarkIn + 1 ? ViewModel.MarkIn + 1 : time;
				time = time > ViewModel.TotalFrameCount ? ViewModel.TotalFrameCount : time;
				ViewModel.VirtualMarkOut = time;
				ViewModel.MarkOut = time;
				Seek(time);
			}
			else if (TrimThumb.IsMouseCaptured)
			{
				// Moves the whole range at its length: with TotalFrameCount 1000, MarkIn 200 and
				// MarkOut 500, the start is capped at 700 and the end is start + 300; MarkIn and
				// MarkOut change only on release.
				time = time < 0 ? 0 : time;
				time = time > ViewModel.TotalFrameCount - (ViewModel.MarkOut - ViewModel.MarkIn) ? ViewModel.TotalFrameCount - (ViewModel.MarkOut - ViewModel.MarkIn) : time;
				ViewModel.VirtualMarkIn = time;
				ViewModel.VirtualMarkOut = time + (ViewModel.MarkOut - ViewModel.MarkIn);
				//Update video playback
				long mi = RefTime.FrameCountToDuration(ViewModel.VirtualMarkIn, ViewModel.TimelineFrameRate);
				long mou = RefTime.FrameCountToDuration(ViewModel.VirtualMarkOut, ViewModel.TimelineFrameRate);
				// The two side windows show the frames at the moved range's start and end.
				LeftPlaybackWnd.Seek(mi, true);
				RightPlaybackWnd.Seek(mou, true);

				// Uses the range's middle so the scroll check below follows the centre of the
				// dragged range.
				time += (ViewModel.MarkOut - ViewModel.MarkIn) / 2;
			}
			else
			{
				return;
			}

			// A point that is in view is polled again in 15 ms; one that is out of view waits 200
			// ms, while ScrollToTimeVisible brings it to the edge.
			x = PreTrimConstant.ConvertTimeToUIWidth(ViewModel.Zoom, time);  //Use 'Zoom' rather than 'Unit' here
			if (x >= TimeBarContainer.HorizontalOffset && x <= TimeBarContainer.HorizontalOffset + TimeBarContainer.ViewportWidth)
			{
				StartDragTimer(SHORT_DRAG_TIME);
			}
			else
			{
				StartDragTimer(LONG_DRAG_TIME);
			}
			ScrollToTimeVisible(time);
		}


		//Time cursor:
		private void TimeCursor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Pauses playback, captures the mouse and notes how far the press lies from the
			// cursor's position at the current zoom, then starts polling.
			if (ViewModel.PlaybackState != Common.PlaybackState.Paused)
			{
				PlaybackWnd.Pause();
			}
			Mouse.Capture(sender as IInputElement);
			_dragStartX = Mouse.GetPosition(TimeTickGrid).X;
			_mouseDownDelta = _dragStartX - TimeLineConstant.ConvertTimeToUIWidth(ViewModel.Zoom, ViewModel.CurrentTime);
			StartDragTimer(SHORT_DRAG_TIME);
			e.Handled = true;
		}

		/// <summary>
		/// Ends the cursor drag; the position was already written by the last tick.
		/// </summary>
		private void TimeCursor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Mouse.Capture(null);
			StopDragTimer();
			e.Handled = true;
		}

		//MarkIn:
		private void MarkInThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Same start as the cursor drag, with the press offset measured from mark in.
			if (ViewModel.PlaybackState != Common.PlaybackState.Paused)
			{
				PlaybackWnd.Pause();
			}
			Mouse.Capture(sender as IInputElement);
			_dragStartX = Mouse.GetPosition(TimeTickGrid).X;
			_mouseDownDelta = _dragStartX - TimeLineConstant.ConvertTimeToUIWidth(ViewModel.Zoom, ViewModel.MarkIn);
			StartDragTimer(SHORT_DRAG_TIME);
			e.Handled = true;
		}

		/// <summary>
		/// Commits the dragged mark in and seeks back to the current frame, since the preview
		/// showed the mark while dragging.
		/// </summary>
		private void MarkInThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Mouse.Capture(null);
			StopDragTimer();
			e.Handled = true;
			ViewModel.MarkIn = ViewModel.VirtualMarkIn;
			Seek(ViewModel.CurrentTime);
		}

		//MarkOut:
		private void MarkOutThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Same start as the cursor drag, with the press offset measured from mark out.
			if (ViewModel.PlaybackState != Common.PlaybackState.Paused)
			{
				PlaybackWnd.Pause();
			}
			Mouse.Capture(sender as IInputElement);
			_dragStartX = Mouse.GetPosition(TimeTickGrid).X;
			_mouseDownDelta = _dragStartX - TimeLineConstant.ConvertTimeToUIWidth(ViewModel.Zoom, ViewModel.MarkOut);
			StartDragTimer(SHORT_DRAG_TIME);
			e.Handled = true;
		}

		/// <summary>
		/// Commits the dragged mark out and seeks back to the current frame.
		/// </summary>
		private void MarkOutThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Mouse.Capture(null);
			StopDragTimer();
			e.Handled = true;
			ViewModel.MarkOut = ViewModel.VirtualMarkOut;
			Seek(ViewModel.CurrentTime);
		}

		//TrimThumb:
		private void TrimThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Offsets from mark in because the drag positions the range by its start.
			if (ViewModel.PlaybackState != Common.PlaybackState.Paused)
			{
				PlaybackWnd.Pause();
			}
			Mouse.Capture(sender as IInputElement);
			_dragStartX = Mouse.GetPosition(TimeTickGrid).X;
			_mouseDownDelta = _dragStartX - TimeLineConstant.ConvertTimeToUIWidth(ViewModel.Zoom, ViewModel.MarkIn);
			StartDragTimer(SHORT_DRAG_TIME);
			// Video opens the file in the left and right windows at the range ends and splits the
			// display; release closes them.
			if (ViewModel.TrimType == PreTrimType.Video)
			{
				long mi = RefTime.FrameCountToDuration(ViewModel.VirtualMarkIn, ViewModel.TimelineFrameRate);
				long mou = RefTime.FrameCountToDuration(ViewModel.VirtualMarkOut, ViewModel.TimelineFrameRate);
				LeftPlaybackWnd.OpenSource(PlayBackSource.CreateVideoSource(ViewModel.FilePath, ViewModel.SpeedRatio, mi, -1, ViewModel.VideoFrameStruct == Common.FrameStruct.Interlace));
				RightPlaybackWnd.OpenSource(PlayBackSource.CreateVideoSource(ViewModel.FilePath, ViewModel.SpeedRatio, mou, -1, ViewModel.VideoFrameStruct == Common.FrameStruct.Interlace));
				ViewModel.SeparateDisplayArea = true;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Commits both virtual marks, restores the single display for video and seeks back to the
		/// current frame.
		/// </summary>
		private void TrimThumb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Mouse.Capture(null);
			StopDragTimer();
			e.Handled = true;
			ViewModel.MarkIn = ViewModel.VirtualMarkIn;
			ViewModel.MarkOut = ViewModel.VirtualMarkOut;
			if (ViewModel.TrimType == PreTrimType.Video)
			{
				ViewModel.SeparateDisplayArea = false;
				LeftPlaybackWnd.OpenSource(null);
				RightPlaybackWnd.OpenSource(null);
			}
			Seek(ViewModel.CurrentTime);
		}

		#endregion

		/// <summary>
		/// Scrolls as little as needed: a point left of the view becomes the left edge, one right
		/// of it becomes the right edge; with view 0..800 and x 950, the offset becomes 150.
		/// </summary>
		internal void ScrollToTimeVisible(long time)
		{
			double x = PreTrimConstant.ConvertTimeToUIWidth(ViewModel.Zoom, time);  //Use 'Zoom' rather than 'Unit' here
			if (x >= TimeBarContainer.HorizontalOffset &&
					x <= TimeBarContainer.HorizontalOffset + TimeBarContainer.ViewportWidth)
				return;
			if (x < TimeBarContainer.HorizontalOffset)
			{
				TimeBarContainer.ScrollToHorizontalOffset(x);
			}
			else
			{
				TimeBarContainer.ScrollToHorizontalOffset(x - TimeBarContainer.ViewportWidth);
			}
		}

		/// <summary>
		/// With x 1000 and a viewport of 800 the offset becomes 600; near the start the offset is
		/// clamped to 0, so the frame is then left of centre.
		/// </summary>
		internal void ScrollKeepHorizontalMiddle()
		{
			var v = TimeBarContainer;
			//再缩放过程中，保证时刻点为中轴线。
			double x = PreTrimConstant.ConvertTimeToUIWidth(ViewModel.Zoom, ViewModel.CurrentTime);
			double w = v.ViewportWidth;
			double xToScroll = x - w / 2;
			xToScroll = xToScroll >= 0 ? xToScroll : 0;
			v.ScrollToHorizontalOffset(xToScroll);
		}

		/// <summary>
		/// A click on the tick grid pauses playback and seeks to the clicked frame at the current
		/// zoom.
		/// </summary>
		private void TimeTickGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			double x = Mouse.GetPosition(TimeTickGrid).X;
			long time = PreTrimConstant.ConvertUIWidthToTime(ViewModel.Zoom, x);  //Use 'Zoom' rather than 'Unit' here
			if (ViewModel.PlaybackState != Common.PlaybackState.Paused)
			{
				PlaybackWnd.Pause();
			}
			ViewModel.CurrentTime = time;
			Seek(ViewModel.CurrentTime);
		}

		private void ToolWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// Pictures have no playback; one image is grabbed later on the dispatcher and shown.
			if (ViewModel.TrimType == PreTrimType.Picture)
			{
				Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					try
					{
						if (ViewModel.MediaAsset != null)
						{
							int nWidth = ViewModel.MediaAsset.Resolution.Width;
							int nHeight = ViewModel.MediaAsset.Resolution.Height;
							// Wide images are capped at 1600 wide, others at 1200 high, keeping
							// aspect: 3200x1800 gives 1600x900, and 1000x2400 gives 500x1200.
							if (nWidth > nHeight && nWidth > MAX_PICTURE_WIDTH)
							{
								nHeight = (int)((double)(MAX_PICTURE_WIDTH * nHeight) / (double)nWidth);
								nWidth = MAX_PICTURE_WIDTH;
							}
							else if (nHeight > MAX_PICTURE_HEIGHT)
							{
								nWidth = (int)((double)(MAX_PICTURE_HEIGHT * nWidth) / (double)nHeight);
								nHeight = MAX_PICTURE_HEIGHT;
							}
							MediaFileGrabber mfGrabber = new SelleVan.AssetsManager.Frame.MediaFileGrabber(
								ViewModel.MediaAsset.FullName);
							mfGrabber.Initialize(nWidth, nHeight);
							PicturePlaybackWnd.Source = mfGrabber.Grab(0);
						}
					}
					catch (Exception ex)
					{
						// On failure the exception is logged and the preview stays empty.
						NVTrace.ExceptionOutput(ex);
					}
				}));
			}
			else
			{
				ViewModel.MarkIn = ViewModel.MarkIn;
				ViewModel.MarkOut = ViewModel.MarkOut;
				// Mark in, as a duration, is passed into the source factory; audio gets an audio
				// source, video with a speed ratio other than 1 a video source, otherwise an
				// audio-video source.
				long mi = RefTime.FrameCountToDuration(ViewModel.MarkIn, ViewModel.TimelineFrameRate);
				if (ViewModel.TrimType == PreTrimType.Audio)
				{
					PlaybackWnd.OpenSource(PlayBackSource.CreateAudioSource(ViewModel.FilePath, ViewModel.AudioStreamIndex, -1, mi, -1));
				}
				else
				{
					if (ViewModel.SpeedRatio != 1.0)
					{
						PlaybackWnd.OpenSource(PlayBackSource.CreateVideoSource(ViewModel.FilePath, ViewModel.SpeedRatio, mi, -1,
							ViewModel.VideoFrameStruct == Common.FrameStruct.Interlace));
					}
					else
					{
						PlaybackWnd.OpenSource(PlayBackSource.CreateAVSource(ViewModel.FilePath, ViewModel.AudioStreamIndex, mi, -1,
							ViewModel.VideoFrameStruct == Common.FrameStruct.Interlace));
					}
				}
				// Subscribed after the source opens and removed in ToolWindow_Unloaded.
				PlaybackWnd.EventHappened += new EventHandler<PlaybackEventArgs>(PlaybackWnd_EventHappened);
				ViewModel.CurrentTime = ViewModel.MarkIn;
			}
			// Seamless music hides the trim tab and shows the first tab.
			if (ViewModel.IsSeamlessMusic)
			{
				PreTrimTabItem.Visibility = Visibility.Collapsed;
				PreTrimTabControl.SelectedIndex = 0;
			}
			if (!ViewModel.IsMakeSubClipBtnVisible)
			{
				MakeSubClipsButton.Visibility = Visibility.Collapsed;
			}

			// Make sub-clips is enabled only off the first tab, the same rule
			// PreTrimTabControl_SelectionChanged applies.
			if (PreTrimTabControl.SelectedIndex == 0)
			{
				MakeSubClipsButton.IsEnabled = false;
			}
			else
			{
				MakeSubClipsButton.IsEnabled = true;
			}
		}

		/// <summary>
		/// Only non-picture trims opened playback windows and subscribed to events; the view model
		/// is disposed for every trim type.
		/// </summary>
		private void ToolWindow_Unloaded(object sender, RoutedEventArgs e)
		{
			if (ViewModel.TrimType != PreTrimType.Picture)
			{
				PlaybackWnd.EventHappened -= PlaybackWnd_EventHappened;
				PlaybackWnd.Close();
				LeftPlaybackWnd.Close();
				RightPlaybackWnd.Close();
			}
			ViewModel.Dispose();
			LicenseHelper.ResetAdvertiseSession();
		}

		void PlaybackWnd_EventHappened(object sender, PlaybackEventArgs e)
		{
			if (e.Event == PlaybackEvent.StateChanged)
			{
				// Keeps PlaybackState current, which the pause and play decisions elsewhere read.
				var state = (Common.PlaybackState)e.Data;
				ViewModel.PlaybackState = state;
			}
			else if (e.Event == PlaybackEvent.PositionChanged)
			{
				// Positions reported while not running are ignored.
				if (ViewModel.PlaybackState == Common.PlaybackState.Running)
				{
					// The position arrives as a duration and is turned into a frame count, then
					// clamped to 0..TotalFrameCount before it is shown.
					long val = Common.RefTime.DurationToFrameCount((long)e.Data, ViewModel.TimelineFrameRate);
					val = val >= 0 ? val : 0;
					val = val <= ViewModel.TotalFrameCount ? val : ViewModel.TotalFrameCount;
					long oldValue = ViewModel.CurrentTime;
					ViewModel.CurrentTime = val;
					// While shuttling, each new frame turns the wheel graphic by one step.
					if (_isShuttled && WheelThumb != null && oldValue != val)
					{
						WheelThumb.Move(1);
					}
				}
			}
			else if (e.Event == PlaybackEvent.Stop)
			{
				// When playback stops it rewinds to frame 0.
				ViewModel.CurrentTime = 0;
				Seek(ViewModel.CurrentTime);
				PlaybackWnd.Stop();
			}
		}

		void MarkInBtn_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.CurrentTime = ViewModel.MarkIn;
			Seek(ViewModel.CurrentTime);
			ScrollToTimeVisible(ViewModel.CurrentTime);

		}

		void PreviousFrame_Click(object sender, RoutedEventArgs e)
		{
			// Steps back one frame unless already at 0.
			if (ViewModel.CurrentTime <= 0)
				return;
			ViewModel.CurrentTime--;
			Seek(ViewModel.CurrentTime);
			ScrollToTimeVisible(ViewModel.CurrentTime);
		}

		void PlayPause_Click(object sender, RoutedEventArgs e)
		{
			// Toggles on PlaybackState as last reported by the playback window.
			if (ViewModel.PlaybackState == Common.PlaybackState.Running)
			{
				PlaybackWnd.Pause();
			}
			else
			{
				PlaybackWnd.Play();
			}
		}

		void NextFrame_Click(object sender, RoutedEventArgs e)
		{
			// Steps forward one frame unless already at the last.
			if (ViewModel.CurrentTime >= ViewModel.TotalFrameCount)
				return;
			ViewModel.CurrentTime++;
			Seek(ViewModel.CurrentTime);
			ScrollToTimeVisible(ViewModel.CurrentTime);
		}

		void MarkOutBtn_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.CurrentTime = ViewModel.MarkOut;
			Seek(ViewModel.CurrentTime);
			ScrollToTimeVisible(ViewModel.CurrentTime);
		}

		void SetMarkIn_Click(object sender, RoutedEventArgs e)
		{
			// Example: with MarkOut 50 and the cursor at 80, mark in becomes 49 and the cursor
			// moves there; with MarkOut 0 no mark changes.
			if (ViewModel.CurrentTime >= 0 && ViewModel.CurrentTime < ViewModel.MarkOut)
			{
				ViewModel.MarkIn = ViewModel.CurrentTime;
			}
			else if (ViewModel.CurrentTime >= 0 && ViewModel.CurrentTime >= ViewModel.MarkOut && ViewModel.MarkOut >= MIN_MARKIN_MARKOUT_INTERVAL)
			{
				ViewModel.MarkIn = ViewModel.MarkOut - MIN_MARKIN_MARKOUT_INTERVAL;
				ViewModel.CurrentTime = ViewModel.MarkIn;
			}
			Seek(ViewModel.CurrentTime);
			ScrollToTimeVisible(ViewModel.CurrentTime);
		}

		void SetMarkOut_Click(object sender, RoutedEventArgs e)
		{
			// Example: with MarkIn 30 and the cursor at 10, mark out becomes 31 and the cursor
			// moves there; if MarkIn is already TotalFrameCount nothing changes.
			if (ViewModel.CurrentTime >= 0 && ViewModel.CurrentTime > ViewModel.MarkIn)
			{
				ViewModel.MarkOut = ViewModel.CurrentTime;
			}
			else if (ViewModel.CurrentTime >= 0 && ViewModel.CurrentTime <= ViewModel.MarkIn && ViewModel.MarkIn < ViewModel.TotalFrameCount)
			{
				ViewModel.MarkOut = ViewModel.MarkIn + MIN_MARKIN_MARKOUT_INTERVAL;
				ViewModel.CurrentTime = ViewModel.MarkOut;
			}
			Seek(ViewModel.CurrentTime);
			ScrollToTimeVisible(ViewModel.CurrentTime);
		}

		/// <summary>
		/// Frame numbers become durations at the timeline frame rate before PlaybackWnd seeks.
		/// </summary>
		void Seek(long time)
		{
			long val = Common.RefTime.FrameCountToDuration(time, ViewModel.TimelineFrameRate);
			PlaybackWnd.Seek(val, true);
		}

		/// <summary>
		/// Keeps the audio content track scrolled in step with the time bar while it is visible.
		/// </summary>
		private void TimeBarContainer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (AudioContentTrackScrollViewer != null && AudioContentTrackScrollViewer.Visibility == System.Windows.Visibility.Visible)
			{
				AudioContentTrackScrollViewer.ScrollToHorizontalOffset(TimeBarContainer.HorizontalOffset);
			}
		}

		private void PreTrimTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (MakeSubClipsButton != null)
			{
				if (PreTrimTabControl.SelectedIndex == 0)
				{
					MakeSubClipsButton.IsEnabled = false;
				}
				else
				{
					MakeSubClipsButton.IsEnabled = true;
				}
			}
		}

		private void MakeSubClipsButton_Click(object sender, RoutedEventArgs e)
		{
			// The marks become durations clamped to 0..TotalDuration; an empty or reversed range
			// publishes nothing, otherwise the start and end go out with a MakeSubClip event.
			long pmi = Common.RefTime.FrameCountToDuration(ViewModel.MarkIn, ViewModel.TimelineFrameRate);
			long pmou = Common.RefTime.FrameCountToDuration(ViewModel.MarkOut, ViewModel.TimelineFrameRate);

			pmi = pmi < 0 ? 0 : pmi;
			pmou = pmou > ViewModel.TotalDuration ? ViewModel.TotalDuration : pmou;

			if (pmi >= pmou)
				return;

			SelleVan.Editing.EditingSolution.GetEvent<PreTrimActionEvent>().Publish(new PreTrimActionEventArgs(PreTrimAction.MakeSubClip, pmi, pmou));
		}

		private void OnOK(object sender, RoutedEventArgs e)
		{
			// When a warning is due, the cut type is taken only if the warning dialog is accepted;
			// this dialog then closes with true either way.
			if (ViewModel != null && ViewModel.ShouldPopWarning)
			{
				PreTrimWarnDlg dlg = new PreTrimWarnDlg(this);
				dlg.ShowDialog();
				if (dlg.DialogResult == true)
				{
					ViewModel.TrimCutType = dlg.CutType;
				}
			}

			this.DialogResult = true;
		}

		private void OnCancel(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		/// <summary>
		/// Saves the window size for the next open; seamless music keeps its fixed size and saves
		/// nothing.
		/// </summary>
		private void ToolWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (!ViewModel.IsSeamlessMusic)
			{
				AppSolution.Configuration.Preview.PretrimWidth = this.ActualWidth;
				AppSolution.Configuration.Preview.PretrimHeight = this.ActualHeight;
			}
		}

		private void ToolWindow_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter in a text box only drops keyboard focus and is marked handled.
			if ((e.Key == Key.Return) && (Keyboard.FocusedElement is TextBox))
			{
				Keyboard.ClearFocus();
				e.Handled = true;
			}
		}

		/// <summary>
		/// A click in the window takes keyboard focus off a text box.
		/// </summary>
		private void ToolWindow_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (Keyboard.FocusedElement is TextBox)
			{
				Keyboard.ClearFocus();
			}
		}
		#endregion
	}
}
