/*
 * Wraps a media builder in a WPF element that plays either a single media file or an edit
 * timeline, and passes the builder's events to listeners through EventHappened. OpenSource stores
 * the source, and Init keeps or drops the builder to match it. LoadMediaFile or LoadTimeline then
 * asks the builder to build its graph asynchronously. The builder reports MediaOpened,
 * ImageUpdated, StateChanged and similar events, which HandlePlaybackEvent moves onto this
 * element's dispatcher; OnPlaybackEvent uses them to update _isloaded, _state and _pos. Commands
 * that need the builder are ignored until MediaOpened sets _isloaded. Background rendering starts
 * on pause or media update and stops on Play.
 */
namespace SelleVan.Common
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Threading;

    public class BasePlayer : FrameworkElement, IPlaybackControl, IBackgroundRender
    {
        /// <summary>
        /// Last state reported by the builder's StateChanged event; it is written only in
        /// OnPlaybackEvent, so it changes after the builder confirms a command, not when the
        /// command is issued.
        /// </summary>
        protected PlaybackState _state;
        protected PlayBackSource _source = null;
        /// <summary>
        /// Created by a derived class's Init and set back to null by Uninit; every command checks
        /// it before use.
        /// </summary>
        internal DirectShowBuilder _builder = null;
        /// <summary>
        /// Created lazily by StartBR; Uninit and EnableBR(false) dispose it, shut down its
        /// dispatcher and set this back to null.
        /// </summary>
        protected BGRendering _bgRendering = null;

        /// <summary>
        /// Set by LoadTimeline when a build is requested, and cleared by ReloadLastPending
        /// (MediaOpened, MediaUpdated) or ClearPendingReloads (failure, close).
        /// </summary>
        private bool _isloading = false;
        private bool _isloaded = false;
        /// <summary>
        /// Marks a timeline load that was asked for while a build was still running;
        /// ReloadLastPending replays it.
        /// </summary>
        private bool _isNeedload = false;
        /// <summary>
        /// Environment.TickCount in milliseconds when the last timeline build started; LoadTimeline
        /// uses it for its 10 s and 6 s waiting windows.
        /// </summary>
        private long _lastPendingLoading = 0;

        private bool _isLoop = false;
        private bool _isAutoPlay = false;
        /// <summary>
        /// Position of the last presented frame from ImageUpdated, or the value the position timer
        /// polls from the builder.
        /// </summary>
        protected long _pos = 0;
        /// <summary>
        /// While true, queued PositionChanged events are dropped so listeners keep the seek target;
        /// Seek sets it and Play clears it.
        /// </summary>
        private bool _isRunningSeek = false;
        /// <summary>
        /// Set when Pause stops running playback, so that the next Seek is treated like a seek
        /// during playback.
        /// </summary>
        private bool _isRunningPause = false;
        /// <summary>
        /// Set when a timeline reload pauses running playback; the next MediaUpdated then raises
        /// one PositionChanged with _pos and clears it.
        /// </summary>
        private bool _isForceUpdatePosition = false;

        /// <summary>
        /// True when positions come from a 100 ms polling timer rather than from frame events; it
        /// also turns off seek optimization in Seek and Refresh.
        /// </summary>
        protected bool _isPositionTimer = false;
        private DispatcherTimer _positionTimer = null;
        private DispatcherTimer _logTimer = null;
        /// <summary>
        /// Count of ImageUpdated events since the last log tick, used only when preview logging is
        /// enabled.
        /// </summary>
        private int _logFrameRate = 0;

        #region Init
        /// <summary>
        /// Resets polling and drops a builder whose type does not fit the new source type (timeline
        /// builder for a file, or the reverse), so a derived Init can create a fresh one. A null
        /// source tears everything down. Derived overrides call this first and create a builder
        /// only when _builder is still null.
        /// </summary>
        protected virtual void Init()
        {
            _isPositionTimer = false;
            if (_source == null)
            {
                Uninit();
                return;
            }

            if (_builder != null)
            {
                if (_builder is GrabberTimelineBuilder && _source.Type == PlayBackSourceType.MediaFile)
                {
                    Uninit();
                }
                if (_builder is GrabberMediaFileBuilder && _source.Type == PlayBackSourceType.Timeline)
                {
                    Uninit();
                }
            }
        }

        /// <summary>
        /// Disposes background rendering on its own dispatcher with Invoke, which waits for
        /// Dispose, before shutting that dispatcher down. Then it clears reload state, marks the
        /// player unloaded, detaches HandlePlaybackEvent and disposes the builder.
        /// </summary>
        protected virtual void Uninit()
        {            
            if (_bgRendering != null)
            {
                _bgRendering.StateChanged-=new EventHandler<BGRenderingkEventArgs>(BGRenderingStateChanged);
                _bgRendering.Dispatcher.Invoke((Action)(() =>
                {
                    _bgRendering.Dispose();
                }));     
                _bgRendering.Dispatcher.InvokeShutdown();
                _bgRendering = null;
            }
            if (_builder != null)
            {
                ClearPendingReloads();

                _isloaded = false;
                _isForceUpdatePosition = false;
                _builder.MediaEventHappened-=new EventHandler<PlaybackEventArgs>(HandlePlaybackEvent);
                _builder.Dispose();
                _builder = null;
            }
        }
        #endregion
        #region interface IPlayer

        /// <summary>
        /// Backing delegate for EventHappened; NotifyPlaybackEvent copies it to a local before
        /// invoking.
        /// </summary>
        event EventHandler<PlaybackEventArgs> _mediaPlayerEvent;
        public event EventHandler<PlaybackEventArgs> EventHappened
        {
            add { _mediaPlayerEvent = (EventHandler<PlaybackEventArgs>)Delegate.Combine(_mediaPlayerEvent, value); }
            remove { _mediaPlayerEvent = (EventHandler<PlaybackEventArgs>)Delegate.Remove(_mediaPlayerEvent, value); }
        }

        /// <summary>
        /// Returns 0 until MediaOpened, even if _pos still holds a value from earlier media.
        /// </summary>
        public virtual long Position
        {
            get
            {
                if (_isloaded)
                {
                    return _pos; 
                }
                return 0;
            }
        }

        public virtual PlaybackState State
        {
            get { return _state; }
        }

        /// <summary>
        /// 纯粹是个属性，在播放到结尾时，用它来判断是否需播放
        /// </summary>
        public virtual bool IsLoop
        {
            get
            {
                return _isLoop;
            }
            set
            {
                _isLoop = value;
            }
        }

        /// <summary>
        /// 表明是 什么模式，true for preview mode, false for edit mode.
        /// </summary>
        public virtual bool IsAutoPlay
        {
            get
            {
                return _isAutoPlay;
            }
            set
            {
                _isAutoPlay = value;
            }
        }

        /// <summary>
        /// Background rendering is stopped before playback begins. The seek and pause flags are
        /// cleared so frame positions are reported again, and the builder leaves editing mode
        /// before Play.
        /// </summary>
        public virtual void Play()
        {
            if (!_isloaded || _builder == null)
            {
                return;
            }
            StopBR();
            _isRunningSeek = false;
            _isRunningPause = false;
            _builder.SetEditingMode(false);
            _builder.Play();
        }

        /// <summary>
        /// When running, it sets _isRunningPause and then calls Refresh after entering editing
        /// mode. In either branch the builder pauses before switching to editing mode.
        /// </summary>
        public virtual void Pause()
        {
            if (!_isloaded || _builder == null)
            {
                return;
            }
            if (_state == PlaybackState.Running)
            {
                _isRunningPause = true;
                _builder.Pause();
                _builder.SetEditingMode(true);
                Refresh();
            }
            else
            {
                _builder.Pause();
                _builder.SetEditingMode(true);
            }
        }

        /// <summary>
        /// Running playback goes through Pause first, which also enters editing mode and refreshes,
        /// before the builder stops.
        /// </summary>
        public virtual void Stop()
        {
            if (!_isloaded || _builder == null)
            {
                return;
            }
            if (_state == PlaybackState.Running)
            {
                Pause();
            }    
            _builder.Stop();           
        }

        /// <summary>
        /// Seek to current position
        /// </summary>
        public virtual void Refresh()
        {
            // Passes false to the builder when positions come from the polling timer, the same
            // rule Seek uses for its optimize flag.
            if (!_isloaded || _builder == null)
            {
                return;
            }
            _builder.SeekCurrentAsync(!_isPositionTimer);
        }

        /// <summary>
        /// Seek to specified position
        /// </summary>
        /// <param name="position">The position</param>
        /// <param name="isOptimize">优化Seek操作的标识</param>
        public virtual void Seek(long position, bool isOptimize=true)
        {
            // PositionChanged with the requested position is raised synchronously before any
            // check, so listeners update even when no builder exists. Unlike Play, Seek does not
            // require _isloaded.
            NotifyPlaybackEvent(this, new PlaybackEventArgs(PlaybackEvent.PositionChanged, position));
            if (_builder == null || (_source == null)) return;

            // Seeking while running pauses first and sets _isRunningSeek, which silences
            // frame-driven position reports until Play. Example: running at 5 s, Seek(20 s)
            // pauses, and later frames near 20 s emit no PositionChanged. The Pause call here also
            // sets _isRunningPause, which the next check turns into _isRunningSeek.
            if (_state == PlaybackState.Running)
            {
                Pause();
                _isRunningSeek = true;
            }
            if (_isRunningPause)
            {
                _isRunningSeek = true;
                _isRunningPause = false;
            }
            if (_isPositionTimer)
            {
                isOptimize = false;
            }
            if (_builder != null)
            {
                _builder.SeekAsync(position, isOptimize);
            }
        }

        /// <summary>
        /// close current stream
        /// </summary>
        public virtual void Close()
        {
            // Clearing _source afterwards makes the next OpenSource run a full Init and load.
            Uninit();
            _source = null;
        }

        /// <summary>
        /// SpeedRatio
        /// </summary>
        public virtual double SpeedRatio
        {
            // Before load, reads return neutral defaults and writes are dropped, so a ratio set
            // before MediaOpened is not kept. The same pattern applies to Resolution, Duration and
            // Volume.
            get
            {
                if (!_isloaded || _builder == null)
                {
                    return 1d;
                }

                return _builder.SpeedRatio;
            }
            set
            {
                if (!_isloaded || _builder == null)
                {
                    return;
                }

                _builder.SpeedRatio = value;
            }
        }

        /// <summary>
        /// source track resolution
        /// </summary>
        public virtual Size Resolution
        {
            get
            {
                if (!_isloaded || _builder == null)
                {
                    return new Size(0, 0);
                }

                return _builder.Resolution;
            }
        }

        /// <summary>
        /// Duration
        /// </summary>
        public virtual long Duration
        {
            get
            {
                if (!_isloaded || _builder == null)
                {
                    return 0;
                }

                return _builder.Duration;
            }
        }

        /// <summary>
        /// Volume
        /// </summary>
        public virtual double Volume
        {
            get
            {
                if (!_isloaded || _builder == null)
                {
                    return 0;
                }

                return _builder.Volume;
            }
            set
            {
                if (!_isloaded || _builder == null)
                {
                    return;
                }

                _builder.Volume = value;
            }
        }

        /// <summary>
        /// 使用 PlayBackSource 打开
        /// </summary>
        public virtual void OpenSource(PlayBackSource source)
        {
            // Shortcut for a media file reopened with the same file, speed, audio track and media
            // type: no rebuild happens. A changed start position replaces _source and only seeks
            // there. A changed stop position only replaces _source, which OnPlaybackEvent checks
            // on every frame. If both are equal, the old source object is kept. Example: same file
            // with start 0 changed to 3000 leads to Seek(3000) and a return.
            if (source !=null && _source!=null //有前值
                && _source.Type == PlayBackSourceType.MediaFile//模板图像
                && _source.Type == source.Type//属性完全一致
                && _source.MediaFileName == source.MediaFileName
                && _source.SpeedRatio==source.SpeedRatio
                && _source.AudioIndex==source.AudioIndex
                && _source.MediaType==source.MediaType)//属性完全一致
            {
                if (_source.StartPosition != source.StartPosition)
                {
                    _source = source;
                    Seek(_source.StartPosition, true);
                    return;
                }
                else if (_source.StopPosition != source.StopPosition)
                {
                    _source = source;
                }
                return;
            }

            _source = source;//配置更新

            // Any other change goes through a full Init and a reload.
            if (_source == null)
            {
                Reset();//并引发MediaClosed
                return;
            }
            else
            {
                Init();//UI的层次太多，还是一致初始化，而不是仅在切换了播放模式时才初始化
            }
             
            if (_source.Type == PlayBackSourceType.MediaFile)
            {
                // Set after Init, because Init clears the flag.
                if (_source.MediaType == PlaybackMediaType.IsAudio)
                {
                    _isPositionTimer = true;
                }
                LoadMediaFile();
            }
            else
            {
                LoadTimeline();
            }
        }
        
        public virtual bool IsLoaded
        {
            get
            {
                return _isloaded;
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Queues the notification on this element's dispatcher. The _isRunningSeek check happens
        /// when the queued action runs, not when it is queued.
        /// </summary>
        protected void NotifyPlaybackEventAsync(object sender, PlaybackEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (e.Event == PlaybackEvent.PositionChanged && _isRunningSeek)
                    {
                        return;
                    }
                    NotifyPlaybackEvent(sender, e);
                })); 
        }

        //
        // 摘要: 
        //     引发 MediaOpened、MediaEnded、MediaClosed、MediaFailed 等事件
        protected void NotifyPlaybackEvent(object sender, PlaybackEventArgs e)
        {
            EventHandler<PlaybackEventArgs> handler = _mediaPlayerEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// The event handler invoked by the tasks executing in the worker thread
        /// </summary>
        /// <remarks>
        /// 是从MF，DSPro中报告过来的TASK中来的
        /// </remarks>
        protected void HandlePlaybackEvent(object sender, PlaybackEventArgs e)
        {
            // Runs on the thread that raises the builder's events. OutOfMemory clears reload state
            // and is passed to listeners through TryInvoke, bypassing OnPlaybackEvent; any
            // exception there is swallowed. Every other event is queued to OnPlaybackEvent, and
            // exceptions it throws are logged so they do not escape the dispatcher.
            if (e.Event == PlaybackEvent.OutOfMemory)
            {
                ClearPendingReloads();
                _isForceUpdatePosition = false;
                try
                {
                    this.Dispatcher.TryInvoke((Action)(() =>
                    {
                        NotifyPlaybackEvent(sender, e);
                    }));
                }
                catch { }
            }
            else
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        OnPlaybackEvent(sender, e);
                    }
                    catch (Exception ex)
                    {
                        NVTrace.ExceptionOutput(ex);
                    }
                }));                
            }            
        }

        /// <summary>
        /// Called when parent window's state changed or this player just fireing a event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>This need to be on our Dispatcher thread since this contains calls to our derived
        /// any stategy MFPlayer. </remarks>
        protected virtual void OnPlaybackEvent(object sender, PlaybackEventArgs e)
        {
            // Each frame updates _pos. PositionChanged is sent only when Pts exceeds 1000 and no
            // running-seek is active. The early return means ImageUpdated is never forwarded by
            // the final notify below.
            if (e.Event == PlaybackEvent.ImageUpdated)
            {
                PresentImageArgs oArgs = (PresentImageArgs)e.Data;
                if (oArgs != null)
                {
                    _pos = oArgs.Position;

                    if (_source != null && oArgs.Pts > 1000 && !_isRunningSeek)
                    {
                        NotifyPlaybackEventAsync(this, PlaybackEventArgs.Create(PlaybackEvent.PositionChanged, _pos));
                    }
                    // Ends playback at the source's stop position. Example: StopPosition 8000 and
                    // a frame at 8040 pause playback and queue MediaEnded. That MediaEnded goes
                    // straight to listeners and does not reach the loop handling further down.
                    if (_source != null && _source.Type == PlayBackSourceType.MediaFile && _source.StopPosition > 0 && _pos >= _source.StopPosition)
                    {
                        Pause();
                        NotifyPlaybackEventAsync(this, PlaybackEventArgs.Create(PlaybackEvent.MediaEnded, null));
                    }

                    if (AppSolution.Configuration.Preview.IsPreviewLog)
                    {
                        _logFrameRate++;
                    }
                }
                return;
            }
            else if (e.Event == PlaybackEvent.MediaFailed || e.Event == PlaybackEvent.OutOfMemory)
            {
                ClearPendingReloads();
                _isForceUpdatePosition = false;
            }
            else if (e.Event == PlaybackEvent.StateChanged)
            {
                // Reads the old _state, so it must come before the assignment; only a Running to
                // Paused change starts background rendering.
                if (_state == PlaybackState.Running && (PlaybackState)e.Data == PlaybackState.Paused)
                {
                    StartBR();
                }

                _state = (PlaybackState)e.Data;//修改状态

                if (_isPositionTimer)
                {
                    // The timer is created once with a 100 ms interval and ticks only while the
                    // builder reports Running.
                    if (_positionTimer == null)
                    {
                        _positionTimer = new DispatcherTimer();
                        _positionTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                        _positionTimer.Tick += new EventHandler(_positionTimer_Tick);
                    }
                    if ((PlaybackState)e.Data == PlaybackState.Running)
                    {
                        _positionTimer.Start();
                    }
                    else
                    {
                        _positionTimer.Stop();
                    }
                }

                // The one-second log timer restarts with a zeroed count each time playback runs.
                if (AppSolution.Configuration.Preview.IsPreviewLog)
                {
                    if ((PlaybackState)e.Data == PlaybackState.Running)
                    {
                        if (_logTimer == null)
                        {
                            _logTimer = new DispatcherTimer();
                            _logTimer.Interval = new TimeSpan(0, 0, 1);
                            _logTimer.Tick += _logTimer_Tick;
                        }
                        _logFrameRate = 0;
                        _logTimer.Start();
                    }
                    else if (_logTimer != null)
                    {
                        _logTimer.Stop();
                    }
                }
            }
            else if (e.Event == PlaybackEvent.MediaEnded)
            {                
                // Queued so it runs after listeners have received MediaEnded. It seeks without
                // optimization to StartPosition, or to 0 when the start is negative, and then
                // plays.
                if (IsLoop)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            long start = 0;
                            if (_source != null && _source.StartPosition >= 0)
                            {
                                start = _source.StartPosition;
                            }
                            Seek(start, false);
                            Play();
                        }
                        catch { }
                    }));
                }
            }
            else if (e.Event == PlaybackEvent.MediaClosed)
            {
                ClearPendingReloads();
                _isloaded = false;
                _isForceUpdatePosition = false;
            }
            else if (e.Event == PlaybackEvent.MediaOpened)
            {
                // Marks the player loaded before replaying a pending reload, which may start
                // another timeline build at once.
                _isloaded = true;

                ReloadLastPending();                

                // The seek and the Play or Pause are queued in that order, so both run after
                // listeners see MediaOpened. _source is checked again inside the closure because
                // Close may clear it first.
                if (_source != null && _source.StartPosition >= 0)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            if (_source != null)
                            {
                                Seek(_source.StartPosition, false);
                            }
                        }
                        catch { }
                    }));
                }
                //AutoPlay
                if (IsAutoPlay)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            Play();
                        }
                        catch { }
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            Pause();
                        }
                        catch { }
                    }));
                }
            }
            else if (e.Event == PlaybackEvent.MediaUpdated)
            {
                // A finished timeline update restarts background rendering, releases any pending
                // reload and, if a reload interrupted playback, announces the current position
                // once.
                StartBR();
                
                ReloadLastPending();

                if (_isForceUpdatePosition && _builder != null)
                {
                    NotifyPlaybackEvent(this, new PlaybackEventArgs(PlaybackEvent.PositionChanged, _pos));
                    _isForceUpdatePosition = false;
                }
            }

            // Forwarded after the state fields are updated, so handlers already see the new
            // IsLoaded and State values.
            NotifyPlaybackEvent(sender, e);
        }

        /// <summary>
        /// Moves the engine's state change onto this element's dispatcher and sends it as a
        /// BGRenderingState event, with the engine's arguments as Data.
        /// </summary>
        protected virtual void BGRenderingStateChanged(object sender, BGRenderingkEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        NotifyPlaybackEvent(sender, new PlaybackEventArgs(PlaybackEvent.BGRenderingState, e));
                    }
                    catch (Exception ex)
                    {
                        NVTrace.ExceptionOutput(ex);
                    }
                }));
        }

        /// <summary>
        /// Reports Position rather than _pos, so listeners get 0 while nothing is loaded.
        /// </summary>
        private void _positionTimer_Tick(object sender, EventArgs e)
        {
            if (_builder != null)
            {
                _pos = _builder.Position;
                NotifyPlaybackEvent(this, new PlaybackEventArgs(PlaybackEvent.PositionChanged, Position));
            }
        }

        /// <summary>
        /// With a one-second interval the count is the number of frames presented in roughly the
        /// last second.
        /// </summary>
        private void _logTimer_Tick(object sender, EventArgs e)
        {
            Trace.WriteLine(string.Format("FrameRate : {0}", _logFrameRate));
            _logFrameRate = 0;
        }

        #endregion

        #region functions

        protected virtual void ClearPendingReloads()
        {
            _isloading = false;
            _isNeedload = false;
        }

        /// <summary>
        /// Only LoadTimeline sets _isNeedload, so this reruns the full Init and timeline load with
        /// the latest _source.
        /// </summary>
        protected virtual void ReloadLastPending()
        {
            _isloading = false;

            if (_isNeedload && _source != null)
            {
                _isNeedload = false;
                OpenSource(_source);
            }
        }

        /// <summary>
        /// Closes the builder's graph but keeps the builder, so a later BuildGraphAsync can reuse
        /// it.
        /// </summary>
        protected virtual void Reset()
        {
            ClearPendingReloads();

            if (_state == PlaybackState.Running)
            {
                Pause();
            }
            if (_builder != null)
            {
                _builder.Close();
            }
        }

        /// <summary>
        /// Takes the size of the first VIDEO group in the timeline, falling back to 640x480 when
        /// the timeline has no video group.
        /// </summary>
        private VMDResolution GetResolution()
        {
            for (int i = 0; i < _source.Timeline.GroupsCount; i++)
            {
                if (_source.Timeline.GetGroup(i).Type == NEE.TLGroupType.VIDEO)
                {
                    return VMDResolution.FromInt(_source.Timeline.GetGroup(i).OutputFormat.VideoFormat.Width, _source.Timeline.GetGroup(i).OutputFormat.VideoFormat.Height);
                }
            }
            return VMDResolution.FromInt(640, 480);
        }

        protected virtual void LoadMediaFile()
        {
            // The previous graph is closed first, so a missing file name leaves the player empty.
            Reset();

            if (_source == null || string.IsNullOrEmpty(_source.MediaFileName))
            {
                return;
            }

            // A missing output size takes the element's current ActualWidth and ActualHeight, and
            // that size is written into the source object.
            if (_source.OutSize.Width <= 0 || _source.OutSize.Height <= 0)
            {
                _source.OutSize = new Size(this.ActualWidth, this.ActualHeight);
            }

            PlayBackSource param = _source;
            if (_builder != null)
            {
                _builder.BuildGraphAsync(param);
            }
        }

        protected virtual void LoadTimeline()
        {
            if (_builder == null)
            {
                return;
            }

            StopBR();

            // An absent or zero-length timeline resets instead of building.
            if (_source == null || _source.Timeline == null || _source.Timeline.Duration <= 0)
            {
                Reset();
                return;
            }

            // Pausing here sets _isForceUpdatePosition, so the next MediaUpdated announces the
            // position.
            if (_state == PlaybackState.Running)
            {
                _isForceUpdatePosition = true;
                Pause();
            }

            // A new build is held back while one is still in progress. The limits are 10 s when
            // nothing is loaded and 6 s when loaded; a held request becomes pending. Example: a
            // build starts at tick 50000; a request at 53000 with no MediaOpened yet is held; a
            // request at 61000 is past the 10 s window and starts a new build.
            if (_isloading && !_isloaded && Environment.TickCount - _lastPendingLoading <= 10000)
            {
                _isNeedload = true;
                return;
            }
            if (_isloaded && Environment.TickCount - _lastPendingLoading <= 6000)
            {
                if (_isloading)
                {
                    _isNeedload = true;
                    return;
                }
            }

            _isloading = true;
            _isNeedload = false;
            _lastPendingLoading = Environment.TickCount;

            PlayBackSource param = _source;
            if (_builder != null)
            {
                _builder.BuildGraphAsync(param);
            }
        }

        /// <summary>
        /// Whether BR could be start. 
        /// </summary>
        protected virtual bool CanDoBR()
        {
            if (!AppSolution.Configuration.BGRendering.IsEnabled)
            {
                return false;
            }

            if (_builder == null || _builder.NeBRendering == null)
            {
                return false;
            }

            if (!_isloaded || _source == null)
            {
                return false;
            }

            for (int i = 0; i < _source.Timeline.GroupsCount; i++)
            {
                if (_source.Timeline.GetGroup(i).Type == NEE.TLGroupType.VIDEO && _source.Timeline.GetGroup(i).OutputFormat.VideoFormat.AspectRatio == NEE.TLAspectRatio.W_16_9)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Start BR.  
        /// </summary>
        public virtual void StartBR()
        {
            if (!CanDoBR())
            {
                return;
            }

            if (_bgRendering == null)
            {
                _bgRendering=BGRendering.CreateBGRendering();
                _bgRendering.StateChanged += new EventHandler<BGRenderingkEventArgs>(BGRenderingStateChanged);
            }    
            //每个工程只使用一个 BGRendering 引擎

            if (_bgRendering != null && _builder!=null&&_builder.NeBRendering!=null)
            {
                _bgRendering.StartAsync(_builder.NeBRendering, _source.TimelineId, GetResolution());
            }         
        }

        /// <summary>
        /// Cancel  BR immediately. 
        /// </summary>
        public virtual void StopBR()
        {
            if (_builder == null || _builder.NeBRendering == null)
            {
                return;
            }

            if (_bgRendering != null)
            {
                _bgRendering.Stop();
            }
        }

        /// <summary>
        ///  Enable or disable BR on  this time. 
        ///  isEnable:true for enable BR, fasle for disable BR. 
        /// </summary>
        /// <param name="isEnable"></param>
        public virtual void EnableBR(bool isEnable)
        {
            if (isEnable)
            {
                StartBR();
            }
            else
            {
                if (_bgRendering != null)
                {
                    if (_builder != null && _builder.NeBRendering != null)
                    {
                        _bgRendering.Dispose();
                    }
                    _bgRendering.StateChanged -= new EventHandler<BGRenderingkEventArgs>(BGRenderingStateChanged);
                    _bgRendering.Dispatcher.InvokeShutdown();
                    _bgRendering = null;
                }
            }
        }

        /// <summary>
        /// Update the size of the BR.
        /// start: The start time of BR. 
        /// duration: The duration of BR. 
        /// </summary>
        /// <param name="start"></param>
        /// <param name="duration"></param>
        public virtual void UpdateBRRegion(long start, long duration)
        {
            if (_builder == null || _builder.NeBRendering == null)
            {
                return;
            }

            if (_bgRendering != null)
            {
                _bgRendering.UpdateRegion(start, duration);
            }
        }

        #endregion
    }
}
