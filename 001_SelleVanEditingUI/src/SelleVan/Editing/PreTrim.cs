using System;
using System.Collections.ObjectModel;
using System.Windows;
using SelleVan.Assets.Interface;
using SelleVan.Editing.Interface;
using SelleVan.Preview.Interface;
using SelleVan.Utilities;
using SelleVan.Common;

namespace SelleVan.Editing
{
    /// <summary>
    /// Type of Pretrim.
    /// </summary>
    public enum PreTrimType
    {
        /// <summary>
        /// Trim video.
        /// </summary>
        Video,
        /// <summary>
        /// Trim audio.
        /// </summary>
        Audio,
        /// <summary>
        /// Trim picture.
        /// </summary>
        Picture,
        /// <summary>
        /// Trim video and audio at the same time.
        /// </summary>
        All
    }

    /// <summary>
    /// Provides properties relating to a PreTrim.
    /// </summary>
    public class PreTrim : DataNode, IDisposable
    {
        #region Field
        #region Private Fields
        private long CurrentPositionByFrame = 0;
        private MediaFilePreview mediaFilePreview;
        private MediaFilePreview leftMediaFilePreview;
        private MediaFilePreview rightMediaFilePreview;
        private MediaFilePreview audioFilePreview;
        private bool SeparatePreview;
        private bool IsTwoPreview;
        private Size PreviewArea;
        /// <summary>
        /// This default of 25 fps drives every frame and duration conversion until ConfigurePlayer
        /// supplies the asset rate.
        /// </summary>
        private double ClipFramerate = 25;
        private IntPtr SinglePlayWnd = IntPtr.Zero;
        private IntPtr RightPlayWnd = IntPtr.Zero;
        private IntPtr LeftPlayWnd = IntPtr.Zero;
        private string FileName = "";
        private double curSpeedRatio = 1;
        /// <summary>
        /// This is only stored and exposed; no playback path in this class reads it.
        /// </summary>
        private bool AVHasSameSource = false;
        private PreTrimType TrimType = PreTrimType.Video;
        private int curAspectX = 0;
        private int curAspectY = 0;
        private AssetType FileType = AssetType.Undefined;
        private bool IsDisposed = false;
        /// <summary>
        /// Sub-clip ranges added by AddSubClips. No two entries share the same start and end.
        /// </summary>
        private Collection<TrimClip> SubClipCollection = new Collection<TrimClip>();
        #endregion Private Fields
        #endregion Field

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PreTrim"/> class.
        /// </summary>
        public PreTrim()
        {
            
        }
        #endregion Constructor

        #region Event
        /// <summary>
        /// Occurs when media event.
        /// </summary>
        public event EventHandler<PlaybackEventArgs> MediaEventHappened;
        #endregion Event

        #region Method
        /// <summary>
        /// Opens movie.
        /// </summary>
        /// <param name="sClipName">Media file name.</param>
        /// <param name="position">Start position.</param>
        /// <param name="aspectX">Source video aspect x.</param>
        /// <param name="aspectY">Source video aspect y.</param>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool OpenMovie(string sClipName, long position, int aspectX, int aspectY)
        {
            // Returns false until ConfigurePlayer has created the main player.
            if (mediaFilePreview == null)
                return false;

            FileName = sClipName;
            curAspectX = aspectX;
            curAspectY = aspectY;

            // Movie and transport stream files always load as AssetType.Movie, whatever the trim
            // type. Other files map Video to Video and Audio to Audio, and both Picture and All
            // load as Picture.
            if (FileType == AssetType.Movie || FileType == AssetType.TransportStream)
            {
                mediaFilePreview.SetWindowSize((int)DisplayArea.Width, (int)DisplayArea.Height);
                // The play range is taken from the duration the player holds at this moment, so
                // SetTotalDuration must run before opening for the range to cover the clip.
                mediaFilePreview.SetPlayRange(0, mediaFilePreview.MediaDuration);
                mediaFilePreview.Load(sClipName, position, ClipFramerate, AssetType.Movie, aspectX, aspectY, curSpeedRatio);
            }
            else
            {
                AssetType mediatype = AssetType.Undefined;
                if (TrimType == PreTrimType.Video)
                    mediatype = AssetType.Video;
                else if (TrimType == PreTrimType.Audio)
                    mediatype = AssetType.Audio;
                else
                    mediatype = AssetType.Picture;

                mediaFilePreview.SetWindowSize((int)DisplayArea.Width, (int)DisplayArea.Height);
                mediaFilePreview.SetPlayRange(0, mediaFilePreview.MediaDuration);
                mediaFilePreview.Load(sClipName, position, ClipFramerate, mediatype, aspectX, aspectY, curSpeedRatio);
            }

            return true;
        }

        /// <summary>
        /// Opens movie.
        /// </summary>
        /// <param name="name">Media file name.</param>
        /// <param name="audioname">Audio file name.</param>
        /// <param name="position">Start position.</param>
        /// <param name="aspectX">Source video aspect x.</param>
        /// <param name="aspectY">Source video aspect y.</param>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool OpenMovie(string name, string audioname, long position, int aspectX, int aspectY)
        {
            // The audio player exists only when ConfigurePlayer was called with All and a file
            // type other than Movie or TransportStream, so every other configuration returns false
            // here.
            if (mediaFilePreview == null || audioFilePreview == null)
                return false;

            FileName = name;
            curAspectX = aspectX;
            curAspectY = aspectY;

            // Only PreTrimType.All loads anything here; other trim types return true without
            // loading. Movie and transport stream files carry their own audio, so they use only
            // the main player. Other files load video and audio on separate players from the same
            // start position.
            if (TrimType == PreTrimType.All)
            {
                if (FileType == AssetType.Movie || FileType == AssetType.TransportStream)
                {
                    mediaFilePreview.SetWindowSize((int)DisplayArea.Width, (int)DisplayArea.Height);
                    mediaFilePreview.SetPlayRange(0, mediaFilePreview.MediaDuration);
                    mediaFilePreview.Load(name, position, ClipFramerate, AssetType.Movie, aspectX, aspectY, curSpeedRatio);
                }
                else
                {
                    mediaFilePreview.SetWindowSize((int)DisplayArea.Width, (int)DisplayArea.Height);
                    mediaFilePreview.SetPlayRange(0, mediaFilePreview.MediaDuration);
                    mediaFilePreview.Load(name, position, ClipFramerate, AssetType.Video, aspectX, aspectY, curSpeedRatio);
                    audioFilePreview.Load(audioname, position, ClipFramerate, AssetType.Audio, 0, 0, curSpeedRatio);
                }
            }
            return true;
        }

        /// <summary>
        /// Updates preview window of PreTrim.
        /// </summary>
        /// <param name="hWnd">Pretrim preview window handle.</param>
        /// <param name="leftWnd">LeftPreview window handle.</param>
        /// <param name="rightWnd">RightPreview window handle.</param>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool UpdateWindow(IntPtr hWnd, IntPtr leftWnd, IntPtr rightWnd)
        {
            // All three handles are stored even for audio trims. Only Video, Picture and All
            // attach the single window. The left and right handles are used later by
            // UpdatePreviewWindow.
            if (mediaFilePreview == null)
                return false;
            
            SinglePlayWnd = hWnd;
            LeftPlayWnd = leftWnd;
            RightPlayWnd = rightWnd;
            int width; int height;
            width = (int)DisplayArea.Width;
            height = (int)DisplayArea.Height;
            if (TrimType == PreTrimType.Video || TrimType == PreTrimType.Picture || TrimType == PreTrimType.All)
            {
                mediaFilePreview.PreviewHWnd = SinglePlayWnd;
                mediaFilePreview.SetWindowSize(width, height);
            }
                       
            return true;
        }
        
        /// <summary>
        /// Configures the PreTrim player.
        /// </summary>
        /// <param name="type">Pretrim type.</param>
        /// <param name="framerate">Asset frame rate.</param>
        /// <param name="mediatype">Asset media type.</param>
        public void ConfigurePlayer(PreTrimType type, double framerate, AssetType mediatype)
        {
            TrimType = type;
            ClipFramerate = framerate;
            FileType = mediatype;

            // Only the main player is subscribed to, so all events reaching MediaEventHappened
            // come from it. The separate audio player is created only for All mode with a
            // non-movie file.
            mediaFilePreview = new MediaFilePreview(false, RenderMode.Advanced2D);
            if(TrimType == PreTrimType.All && FileType != AssetType.Movie && FileType != AssetType.TransportStream)
                audioFilePreview = new MediaFilePreview(false, RenderMode.Advanced2D);
            if (mediaFilePreview != null)
                mediaFilePreview.PlaybackEventChanged += new EventHandler<PlaybackEventArgs>(mediaFilePreview_PlaybackEventChanged);
        }

        /// <summary>
            /// Set total duration of pretrim to Preview.
            /// </summary>
            /// <param name="totalDuration">Total duration</param>
        public void SetTotalDuration(long totalDuration)
        {
            // This does nothing before ConfigurePlayer. The value set here is read by OpenMovie
            // when it sets the play range.
            if (mediaFilePreview != null)
            {
                mediaFilePreview.MediaDuration = totalDuration;
            }
        }

        /// <summary>
        /// Updates the file playback speed ratio.
        /// </summary>
        /// <param name="speedRatio">Speed ratio.</param>
        public void SetFilePlaybackSpeedRatio(double speedRatio)
        {
            //  Save the new speed ratio
            this.curSpeedRatio = speedRatio;
        }
        #endregion Method

        #region PreviewPlayer Control Method
        /// <summary>
        /// Plays back.
        /// </summary>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool Playback()
        {
            if (mediaFilePreview == null)
                return false;

            // The separate audio player is driven only in All mode and is null otherwise.
            if (TrimType == PreTrimType.All && audioFilePreview != null)
                audioFilePreview.Play();

            mediaFilePreview.Play();

            return true;
        }

        /// <summary>
        /// Pauses playback.
        /// </summary>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool Pause()
        {
            if (mediaFilePreview == null)
                return false;

            if (TrimType == PreTrimType.All && audioFilePreview != null)
                audioFilePreview.Pause();

            mediaFilePreview.Pause();

            return true;
        }

        /// <summary>
        /// Stops playback.
        /// </summary>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool Stop()
        {
            if (mediaFilePreview == null)
                return false;

            if (TrimType == PreTrimType.All && audioFilePreview != null)
                audioFilePreview.Stop();

            mediaFilePreview.Stop();

            return true;
        }

        /// <summary>
        /// Disposes memory.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes memory.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // IsDisposed is set whether or not managed players were released, so a second call
            // does nothing.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (mediaFilePreview != null)
                    {
                        // Only the main player was subscribed in ConfigurePlayer, so it is the
                        // only one to unsubscribe.
                        mediaFilePreview.PlaybackEventChanged -= new EventHandler<PlaybackEventArgs>(mediaFilePreview_PlaybackEventChanged);
                        mediaFilePreview.Dispose();
                    }
                    if (leftMediaFilePreview != null)
                        leftMediaFilePreview.Dispose();
                    if (rightMediaFilePreview != null)
                        rightMediaFilePreview.Dispose();
                    if (audioFilePreview != null)
                        audioFilePreview.Dispose();
                }
            }
            IsDisposed = true;
        }
        
        #endregion

        #region Other Method

        /// <summary>
        /// Sets mute.
        /// </summary>
        /// <param name="mute">Mute state.</param>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool SetMute(bool mute)
        {
            if (mediaFilePreview == null)
                return false;

            if (TrimType == PreTrimType.All && audioFilePreview != null)
                audioFilePreview.SetMute(mute);

            mediaFilePreview.SetMute(mute);

            return true;
        }

        /// <summary>
        /// Close playback.
        /// </summary>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool Close()
        {
            // Unlike Dispose, this does not detach the event handler or mark the object disposed.
            if (mediaFilePreview != null)
            {
                mediaFilePreview.Dispose();
            }
            if (leftMediaFilePreview != null)
                leftMediaFilePreview.Dispose();
            if (rightMediaFilePreview != null)
                rightMediaFilePreview.Dispose();
            if (audioFilePreview != null)
                audioFilePreview.Dispose();

            return true;
        }

        /// <summary>
        /// Seeks to deisiganted frame.
        /// </summary>
        /// <param name="lFrame">Frame number to seek.</param>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool SeekFrame(long lFrame)
        {
            // Convert relative to actual
            long pos = TimelineHelper.FrameCountToDuration(lFrame, ClipFramerate);

            // CurrentFrame is updated only when the seek is issued. Its setter raises a position
            // event only if the frame changed. For example, frame 50 at 25 fps maps to the
            // two-second mark.
            if (mediaFilePreview != null && mediaFilePreview.CanSeek)
            {
                mediaFilePreview.SetCurrentPosition(pos);
                CurrentFrame = lFrame;
                return true;
            }

            return false;
        }

        public bool PreviewFrame(long lFrame)
        {
            // Convert relative to actual
            long pos = TimelineHelper.FrameCountToDuration(lFrame, ClipFramerate);

            // PreviewFrame does not check CanSeek and leaves CurrentFrame untouched, so no
            // position event comes from this call.
            if (mediaFilePreview != null)
            {
                mediaFilePreview.SetCurrentPosition(pos);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Seeks to deisiganted frame.
        /// </summary>
        /// <param name="lFrame">Frame number to seek.</param>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool SeekAudioFrame(long lFrame)
        {
            // Convert relative to actual
            long pos = TimelineHelper.FrameCountToDuration(lFrame, ClipFramerate);

            // Audio frames are converted with the clip's video frame rate, the same as the video
            // seeks.
            if (audioFilePreview != null && audioFilePreview.CanSeek)
            {
                audioFilePreview.SetCurrentPosition(pos);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates preview window if there's only one preview player or two.
        /// </summary>
        public void UpdatePreviewWindow()
        {
            // The side players are created on first use, whatever the trim type. They are released
            // only by Close or Dispose.
            if (leftMediaFilePreview == null)
                leftMediaFilePreview = new MediaFilePreview(false, RenderMode.Advanced2D);
            if (rightMediaFilePreview == null)
                rightMediaFilePreview = new MediaFilePreview(false, RenderMode.Advanced2D);

            if (TrimType == PreTrimType.Video || TrimType == PreTrimType.All)
            {
                if (leftMediaFilePreview != null && rightMediaFilePreview != null)
                {
                    // Each call toggles the view. With SeparatePreview set, the first call
                    // switches to two half-width players and the next call returns to the single
                    // player.
                    if (!IsTwoPreview && SeparatePreview)
                    {
                        mediaFilePreview.Pause();

                        leftMediaFilePreview.PreviewHWnd = LeftPlayWnd;
                        rightMediaFilePreview.PreviewHWnd = RightPlayWnd;
                        int width = (int)this.DisplayArea.Width; int height = (int)this.DisplayArea.Height;
                        // Integer halving drops a pixel on odd widths. For example, a width of
                        // 1001 gives each side 500.
                        leftMediaFilePreview.SetWindowSize(width / 2, height);
                        rightMediaFilePreview.SetWindowSize(width / 2, height);

                        mediaFilePreview.Pause();
                        // Both side players reload FileName from position zero as video, using the
                        // aspect and speed saved by the last OpenMovie. OpenMovie must therefore
                        // run before the two-player view is entered.
                        leftMediaFilePreview.Load(FileName, 0, ClipFramerate, AssetType.Video, curAspectX, curAspectY, curSpeedRatio);
                        rightMediaFilePreview.Load(FileName, 0, ClipFramerate, AssetType.Video, curAspectX, curAspectY, curSpeedRatio);

                        leftMediaFilePreview.UpdateHWndPosition(0, 0, width / 2, height);
                        rightMediaFilePreview.UpdateHWndPosition(0, 0, width / 2, height);

                        IsTwoPreview = true;
                    }
                    else if (IsTwoPreview)
                    {
                        leftMediaFilePreview.Pause();
                        rightMediaFilePreview.Pause();
                        mediaFilePreview.Play();
                        mediaFilePreview.Pause();
                        IsTwoPreview = false;
                    }
                }
            }
        }

        /// <summary>
        /// Updates preview frame if there're two preview players.
        /// </summary>
        /// <param name="leftframe">Left player curren position.</param>
        /// <param name="rightframe">Right player current position.</param>
        public void UpdatePreivewFrame(long leftframe, long rightframe)
        {
            // This does nothing unless the side players exist, which happens only after
            // UpdatePreviewWindow has been called.
            if (SeparatePreview && ((TrimType == PreTrimType.Video) || (TrimType == PreTrimType.All)))
            {
                if (rightMediaFilePreview != null && leftMediaFilePreview != null)
                {
                    long leftposition = TimelineHelper.FrameCountToDuration(leftframe, ClipFramerate);
                    long rightposition = TimelineHelper.FrameCountToDuration(rightframe, ClipFramerate);

                    leftMediaFilePreview.SetCurrentPosition(leftposition);
                    rightMediaFilePreview.SetCurrentPosition(rightposition);
                }
            }
        }
        #endregion

        #region Event Handler
        private void mediaFilePreview_PlaybackEventChanged(object sender, PlaybackEventArgs e)
        {
            // Failures in position conversion or in subscriber handlers are traced here instead of
            // propagating back into the player raising the event.
            try
            {
                if (e.Event == PlaybackEvent.Position)
                {
                    // Position data is a duration, converted to whole frames with the clip frame
                    // rate. The field is written directly rather than through CurrentFrame so that
                    // every position report raises an event, even when the frame has not changed.
                    // NotifyPositionChanged publishes CurrentFrame, so the field must be set
                    // before it is called.
                    long position = (long)e.Data;
                    CurrentPositionByFrame = TimelineHelper.DurationToFrameCount(position, ClipFramerate);
                    this.NotifyPositionChanged(CurrentPositionByFrame);
                }
                else if (e.Event == PlaybackEvent.StateChanged)
                {
                    var eh = this.MediaEventHappened;
                    if (eh != null)
                        eh(this, e);
                }
                else if (e.Event == PlaybackEvent.EndOfStream)
                {
                    // End of stream is forwarded as a StateChanged event carrying
                    // PlaybackState.None, not as EndOfStream. In All mode the separate audio
                    // player is also stopped and rewound to zero, because that player raises no
                    // events of its own here.
                    NotifyStateChanged(PlaybackState.None);
                    if (TrimType == PreTrimType.All && audioFilePreview != null)
                    {
                        audioFilePreview.Stop();
                        audioFilePreview.Seek(0, false);
                    }
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
        }
        #endregion Event Handler

        /// <summary>
        /// Repaints video..
        /// </summary>
        /// <param name="hwnd">Video window.</param>
        /// <param name="hdc">Device context.</param>
        public void RepaintVideo(IntPtr hwnd, IntPtr hdc)
        {
            if (mediaFilePreview != null)
            {
                mediaFilePreview.RepaintVideo(hwnd, hdc);
            }
        }

        /// <summary>
        /// Adds SubClips.
        /// </summary>
        /// <param name="start">SubClip start position.</param>
        /// <param name="end">SubClip end position.</param>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool AddSubClips(long start, long end)
        {
            // Only an exact start and end pair counts as a duplicate. Overlapping, nested or
            // reversed ranges are all accepted.
            foreach(TrimClip clip in SubClipCollection)
            {
                if(clip.StartTime == start && clip.EndTime == end)
                    return false;
            }

            TrimClip newclip = new TrimClip(start, end);
            SubClipCollection.Add(newclip);
            
            return true;
        }

        /// <summary>
        /// Seeks second video clip to a designated frame.
        /// </summary>
        /// <param name="lFrame">Frame number.</param>
        /// <returns>TRUE for sucess, FALSE for failure.</returns>
        public bool SeekPlayer2(long lFrame)
        {
            // Convert relative to actual
            long pos = TimelineHelper.FrameCountToDuration(lFrame, ClipFramerate);

            // Only the right-hand player is moved. This returns false until UpdatePreviewWindow
            // has created it.
            if (rightMediaFilePreview != null && rightMediaFilePreview.CanSeek)
            {
                rightMediaFilePreview.SetCurrentPosition(pos);
                return true;
            }

            return false;
        }

        #region Notifying
        /// <summary>
        /// Notifies when media ended.
        /// </summary>
        protected virtual void NotifyMediaEnded()
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            var eh = this.MediaEventHappened;
            if (eh != null)
            {
                eh(this, new PlaybackEventArgs(PlaybackEvent.EndOfStream, null));
            }
        }

        /// <summary>
        /// Notifies when media opend.
        /// </summary>
        protected virtual void NotifyMediaOpened()
        {
            var eh = this.MediaEventHappened;
            if (eh != null)
            {
                eh(this, new PlaybackEventArgs(PlaybackEvent.MediaOpend, null));
            }
        }

        /// <summary>
        /// Notifies when media position changed.
        /// </summary>
        /// <param name="position">Position to be notified.</param>
        protected virtual void NotifyPositionChanged(long position)
        {
            var eh = this.MediaEventHappened;
            if (eh != null)
            {
                eh(this, new PlaybackEventArgs(PlaybackEvent.Position, CurrentFrame));
            }
        }

        /// <summary>
        /// Notifies when player state changed.
        /// </summary>
        /// <param name="state">Player state to be notified.</param>
        protected virtual void NotifyStateChanged(PlaybackState state)
        {
            var eh = this.MediaEventHappened;
            if (eh != null)
            {
                eh(this, new PlaybackEventArgs(PlaybackEvent.StateChanged, state));
            }
        }
        #endregion
                
        #region Property
        /// <summary>
        /// Gets or sets the current position in frames.
        /// </summary>
        public long CurrentFrame
        {
            get
            {
                return CurrentPositionByFrame;
            }
            set
            {
                // Assigning the same frame again raises no event.
                if (CurrentPositionByFrame != value)
                {
                    CurrentPositionByFrame = value;
                    NotifyPositionChanged(value);
                }
            }
        }

        /// <summary>
        /// Gets the current position of the linked audio in frames.
        /// </summary>
        public long CurrentLinkedAudioFrame
        {
            get
            {
                // Returns zero when there is no separate audio player, including for movie files
                // in All mode.
                if (audioFilePreview != null)
                {
                    long position = audioFilePreview.GetCurrentPosition();
                    return TimelineHelper.DurationToFrameCount(position, ClipFramerate);
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the playback speed ratio.
        /// </summary>
        public double PlaybackSpeedRatio
        {
            get
            {
                // Returns zero, not one, before ConfigurePlayer has run.
                if (mediaFilePreview == null)
                    return 0;

                return mediaFilePreview.GetCurrentPlaySpeed();
            }
            set
            {
                // This changes live playback only. It does not update the ratio that later loads
                // use, which SetFilePlaybackSpeedRatio controls.
                if (mediaFilePreview != null)
                    mediaFilePreview.SetPlaySpeed(value);
                
                if (audioFilePreview != null)
                    audioFilePreview.SetPlaySpeed(value);
            }
        }

        /// <summary>
        /// Gets or sets the display area.
        /// </summary>
        public Size DisplayArea
        {
            // DisplayArea is read when opening, updating windows or entering the two-player view.
            // Changing it does not resize players that are already showing.
            get { return this.PreviewArea; }
            set { this.PreviewArea = value; }
        }

        /// <summary>
        /// Gets or sets the boolean value that whether preview two videos at the same time.
        /// </summary>
        public bool SeparatePreviewArea
        {
            // Read by UpdatePreviewWindow and UpdatePreivewFrame, and only acted on for Video and
            // All trims.
            get { return this.SeparatePreview; }
            set { this.SeparatePreview = value; }
        }

        /// <summary>
        /// Gets or sets the boolean value that whether the audio has the same source as video.
        /// </summary>
        public bool IsVideoEqualToAudio
        {
            get { return this.AVHasSameSource; }
            set { this.AVHasSameSource = value; }
        }
        #endregion Property
    }
}
