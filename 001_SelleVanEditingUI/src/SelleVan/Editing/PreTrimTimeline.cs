/*
 * Wraps one main trim viewer and a pair of side-by-side viewers so that callers can open, play and
 * seek a clip by frame number. Frame numbers are turned into player positions with TimelineHelper
 * and ClipFramerate, and position reports from the main viewer are turned back into frames and
 * raised through MediaEventHappened. ConfigurePlayer must run first: it sets the trim mode, rate
 * and asset type and creates the main viewer, and until then most calls do nothing and return
 * false. UpdateWindow stores the window handles that UpdatePreviewWindow later uses to switch
 * between one full-size preview and two half-width previews.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using SelleVan.Preview.Interface;
using SelleVan.Utilities;
using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.Editing
{
	public class PreTrimTimeline : DataNode, IDisposable
	{
		/// <summary>
		/// Frames per second for every frame-to-position conversion here, replaced by
		/// ConfigurePlayer.
		/// </summary>
		private double ClipFramerate = 25.0;

		private IntPtr SinglePlayWnd = IntPtr.Zero;

		private IntPtr RightPlayWnd = IntPtr.Zero;

		private IntPtr LeftPlayWnd = IntPtr.Zero;

		private PreTrimType TrimType = PreTrimType.Video;

		private long CurrentPositionByFrame;

		private IPreTrimViewer TrimPlayer;

		private IPreTrimViewer LeftTrimPlayer;

		private IPreTrimViewer RightTrimPlayer;

		private bool SeparatePreview;

		/// <summary>
		/// True while the left and right viewers are shown in place of the main one;
		/// UpdatePreviewWindow uses it to alternate between the two layouts.
		/// </summary>
		private bool IsTwoPreview;

		private Collection<TrimClip> SubClipCollection = new Collection<TrimClip>();

		private Size PreviewArea;

		private string FileName;

		private bool AVHasSameSource;

		private AssetType FileType;

		private bool IsDisposed;

		public event EventHandler<PlaybackEventArgs> MediaEventHappened;

		public long CurrentFrame
		{
			get
			{
				return CurrentPositionByFrame;
			}
			set
			{
				// The event is raised only when the frame actually changes, so setting the same
				// value twice notifies once.
				if (CurrentPositionByFrame != value)
				{
					CurrentPositionByFrame = value;
					NotifyPositionChanged(value);
				}
			}
		}

		public double PlaybackSpeedRatio
		{
			get
			{
				// Reports 0.0 until ConfigurePlayer has created the viewer.
				if (this.TrimPlayer != null)
				{
					return this.TrimPlayer.GetCurrentPlaySpeed();
				}
				return 0.0;
			}
			set
			{
				if (this.TrimPlayer != null)
				{
					this.TrimPlayer.SetPlaySpeed(value);
				}
			}
		}

		public Size DisplayArea
		{
			get
			{
				return PreviewArea;
			}
			set
			{
				PreviewArea = value;
			}
		}

		public bool SeparatePreviewArea
		{
			get
			{
				return SeparatePreview;
			}
			set
			{
				SeparatePreview = value;
			}
		}

		public bool IsVideoEqualToAudio
		{
			get
			{
				return AVHasSameSource;
			}
			set
			{
				AVHasSameSource = value;
			}
		}

		public bool OpenMovie(string sClipName)
		{
			if (this.TrimPlayer != null)
			{
				bool flag = false;
				FileName = sClipName;
				// Images and slideshows go through OpenImage whatever the trim mode; other assets
				// are opened with a media type derived from TrimType.
				if (FileType == AssetType.Image || FileType == AssetType.Slideshow)
				{
					flag = this.TrimPlayer.OpenImage(sClipName);
				}
				else
				{
					AssetType mediaType = AssetType.DvdTitle;
					if (this.TrimType == PreTrimType.Video)
					{
						mediaType = AssetType.Video;
					}
					else if (this.TrimType == PreTrimType.Audio)
					{
						mediaType = AssetType.Audio;
					}
					else
					{
						// Any mode other than Video or Audio, such as PreTrimType.All, opens the
						// clip as combined audio and video.
						mediaType = AssetType.AudioVideo;
					}
					flag = this.TrimPlayer.OpenMovie(sClipName, mediaType);
				}
				return flag;
			}
			return false;
		}

		public bool OpenMovie(string name, string audioname)
		{
			if (this.TrimPlayer != null)
			{
				bool result = false;
				FileName = name;
				// Separate audio is opened only for PreTrimType.All. Otherwise this returns
				// false, but FileName is still updated.
				if (this.TrimType == PreTrimType.All)
				{
					if (FileType == AssetType.Image || FileType == AssetType.Slideshow)
					{
						result = this.TrimPlayer.OpenImage(name);
					}
					else
					{
						result = this.TrimPlayer.Open(name, audioname);
					}
				}
				return result;
			}
			return false;
		}

		public bool UpdateWindow(IntPtr hWnd, IntPtr leftWnd, IntPtr rightWnd)
		{
			if (this.TrimPlayer != null)
			{
				// The side handles are only stored here and take effect the next time
				// UpdatePreviewWindow switches to two previews; handles are stored only when a
				// viewer exists.
				this.SinglePlayWnd = hWnd;
				this.LeftPlayWnd = leftWnd;
				this.RightPlayWnd = rightWnd;
				bool result = false;
				this.TrimPlayer.PreviewHWnd = this.SinglePlayWnd;
				result = this.TrimPlayer.SetWindowSize((int)DisplayArea.Width, (int)DisplayArea.Height);
				return result;
			}
			return false;
		}

		public void ConfigurePlayer(PreTrimType type, double framerate, AssetType mediatype)
		{
			TrimType = type;
			ClipFramerate = framerate;
			FileType = mediatype;
			// Each call builds a new viewer and subscribes to it, so the rate and type given here
			// govern later opens and seeks.
			this.TrimPlayer = new TrimPreview();
			if (this.TrimPlayer != null)
			{
				this.TrimPlayer.StateUpdated += TrimPlayer_StateUpdated;
			}
		}

		public void SetTotalDuration(long totalDuration)
		{
		}

		public bool Playback()
		{
			if (this.TrimPlayer != null)
			{
				return this.TrimPlayer.PlayMovie();
			}
			return false;
		}

		public bool Pause()
		{
			if (this.TrimPlayer != null)
			{
				return this.TrimPlayer.PauseMovie();
			}
			return false;
		}

		public bool Stop()
		{
			if (this.TrimPlayer != null)
			{
				return this.TrimPlayer.StopMovie();
			}
			return false;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// IsDisposed is set on every call, so repeated Dispose calls are harmless.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
			}
			IsDisposed = true;
		}

		public bool SetMute(bool mute)
		{
			if (this.TrimPlayer != null)
			{
				return this.TrimPlayer.SetMute(mute);
			}
			return false;
		}

		public bool Close()
		{
			if (this.TrimPlayer != null)
			{
				// Closes whichever of the three viewers have been created and detaches this
				// object's handlers from them.
				this.TrimPlayer.Dispose();
				this.TrimPlayer.StateUpdated -= TrimPlayer_StateUpdated;
			}
			if (LeftTrimPlayer != null)
			{
				LeftTrimPlayer.Dispose();
				LeftTrimPlayer.StateUpdated -= LeftTrimPlayer_StateUpdated;
			}
			if (RightTrimPlayer != null)
			{
				RightTrimPlayer.Dispose();
				RightTrimPlayer.StateUpdated -= RightTrimPlayer_StateUpdated;
			}
			return true;
		}

		public bool SeekFrame(long lFrame)
		{
			// At the default rate of 25.0, frame 50 maps to the position two seconds into the
			// clip.
			long lPosition = TimelineHelper.FrameCountToDuration(lFrame, ClipFramerate);
			if (this.TrimPlayer != null && this.TrimPlayer.SetCurrentPosition(lPosition))
			{
				// CurrentFrame changes, and the position event fires, only when the viewer
				// accepted the seek.
				CurrentFrame = lFrame;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves the viewer without touching CurrentFrame, so no position event is raised from
		/// here.
		/// </summary>
		public bool PreviewFrame(long lFrame)
		{
			long lPosition = TimelineHelper.FrameCountToDuration(lFrame, ClipFramerate);
			if (this.TrimPlayer != null)
			{
				return this.TrimPlayer.SetCurrentPosition(lPosition);
			}
			return false;
		}

		/// <summary>
		/// Expects ConfigurePlayer to have created the main viewer, since both branches call it
		/// directly.
		/// </summary>
		public void UpdatePreviewWindow()
		{
			if (LeftTrimPlayer == null)
			{
				LeftTrimPlayer = new TrimPreview();
				if (LeftTrimPlayer != null)
				{
					LeftTrimPlayer.StateUpdated += LeftTrimPlayer_StateUpdated;
				}
			}
			if (RightTrimPlayer == null)
			{
				RightTrimPlayer = new TrimPreview();
				if (RightTrimPlayer != null)
				{
					RightTrimPlayer.StateUpdated += RightTrimPlayer_StateUpdated;
				}
			}
			if (LeftTrimPlayer != null && RightTrimPlayer != null)
			{
				// The first call with separate preview on, in Video or All mode, pauses the main
				// viewer and opens the clip in both side viewers at half width; for example, a 640
				// by 360 area gives each side 320 by 360, and a width of 641 also gives 320
				// because of integer division.
				if (!IsTwoPreview && SeparatePreview && (TrimType == PreTrimType.Video || TrimType == PreTrimType.All))
				{
					this.TrimPlayer.PauseMovie();
					LeftTrimPlayer.PreviewHWnd = LeftPlayWnd;
					RightTrimPlayer.PreviewHWnd = RightPlayWnd;
					LeftTrimPlayer.SetWindowSize((int)DisplayArea.Width / 2, (int)DisplayArea.Height);
					RightTrimPlayer.SetWindowSize((int)DisplayArea.Width / 2, (int)DisplayArea.Height);
					LeftTrimPlayer.OpenMovie(FileName);
					RightTrimPlayer.OpenMovie(FileName);
					IsTwoPreview = true;
				}
				else
				{
					// Any other case pauses the side viewers and restores the main viewer to the
					// full area, so calling this again after two previews are shown switches back
					// to one.
					LeftTrimPlayer.PauseMovie();
					RightTrimPlayer.PauseMovie();
					this.TrimPlayer.PreviewHWnd = this.SinglePlayWnd;
					this.TrimPlayer.SetWindowSize((int)DisplayArea.Width, (int)DisplayArea.Height);
					IsTwoPreview = false;
				}
			}
		}

		public void UpdatePreivewFrame(long leftframe, long rightframe)
		{
			// Only moves the side viewers when separate preview is on in Video or All mode and
			// both viewers exist; otherwise the frames are ignored.
			if (SeparatePreview && (TrimType == PreTrimType.Video || TrimType == PreTrimType.All) && LeftTrimPlayer != null && RightTrimPlayer != null)
			{
				long leftPosition = TimelineHelper.FrameCountToDuration(leftframe, ClipFramerate);
				long rightPosition = TimelineHelper.FrameCountToDuration(rightframe, ClipFramerate);
				LeftTrimPlayer.SetCurrentPosition(leftPosition);
				RightTrimPlayer.SetCurrentPosition(rightPosition);
			}
		}

		private void TrimPlayer_StateUpdated(object sender, PlaybackEventArgs e)
		{
			try
			{
				switch (e.Event)
				{
				case PlaybackEvent.MediaClosed:
				case PlaybackEvent.MediaOpened:
					break;
				case PlaybackEvent.PositionChanged:
				{
					// The event data holds a player position, which is converted back to a frame
					// number with the same rate used for seeking.
					long num = (long)e.Data;
					// The field is written directly, so a position event is raised for every
					// report, even when the frame has not changed.
					CurrentPositionByFrame = TimelineHelper.DurationToFrameCount(num, ClipFramerate);
					NotifyPositionChanged(CurrentPositionByFrame);
					break;
				}
				case PlaybackEvent.StateChanged:
					MediaEventHappened(this, e);
					break;
				}
			}
			catch (Exception ex)
			{
				// Exceptions from the conversion or from subscribers are traced here and do not
				// reach the viewer that raised the event.
				NVTrace.ExceptionOutput(ex);
			}
		}

		private void LeftTrimPlayer_StateUpdated(object sender, PlaybackEventArgs e)
		{
		}

		private void RightTrimPlayer_StateUpdated(object sender, PlaybackEventArgs e)
		{
		}

		public void RepaintVideo(IntPtr hwnd, IntPtr hdc)
		{
			if (this.TrimPlayer != null)
			{
				this.TrimPlayer.RepaintVideo(hwnd, hdc);
			}
		}

		public bool AddSubClips(long start, long end)
		{
			// A sub-clip counts as a duplicate only if both start and end match an existing one
			// exactly; in that case nothing is added and the method returns false.
			foreach (TrimClip subClip in SubClipCollection)
			{
				if (subClip.StartTime == start && subClip.EndTime == end)
				{
					return false;
				}
			}
			TrimClip item = new TrimClip(start, end);
			SubClipCollection.Add(item);
			return true;
		}

		protected virtual void NotifyMediaEnded()
		{
			if (this.MediaEventHappened != null)
			{
				this.MediaEventHappened(this, new PlaybackEventArgs(PlaybackEvent.MediaEnded, null));
			}
		}

		protected virtual void NotifyMediaOpened()
		{
			if (this.MediaEventHappened != null)
			{
				this.MediaEventHappened(this, new PlaybackEventArgs(PlaybackEvent.MediaOpened, null));
			}
		}

		protected virtual void NotifyPositionChanged(long position)
		{
			if (this.MediaEventHappened != null)
			{
				this.MediaEventHappened(this, new PlaybackEventArgs(PlaybackEvent.PositionChanged, position));
			}
		}

		protected virtual void NotifyStateChanged(PlaybackState state)
		{
			if (this.MediaEventHappened != null)
			{
				this.MediaEventHappened(this, new PlaybackEventArgs(PlaybackEvent.StateChanged, state));
			}
		}
	}
}
