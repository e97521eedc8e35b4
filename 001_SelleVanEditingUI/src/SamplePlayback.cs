/*
 * Renders an editing timeline through a DirectShow graph and hands each decoded RGB32 video frame
 * to memory the caller supplies. BuildGraph connects the engine source's video output through a
 * color converter and a sample grabber into a null renderer, and adds an audio renderer when one
 * can be created and connected. Graph events arrive as a private window message on a hidden
 * window; WndProcHook drains them and replays them through OnMediaEvent on this object's
 * dispatcher. After a successful seek, later async seeks wait on a stack until the next frame,
 * completion, Play or a 2000 ms timeout, and then only the newest is applied. Outcomes are
 * reported through the single MediaEventHappened event.
 */
namespace SelleVan.EditingUI
{
    using NEE;
    using SelleVan.Common;
    using SelleVan.Editing;
    using SelleVan.Common.Interop;
    using SelleVan.Preview.Interface;
    using SelleVan.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Threading;

    public class SamplePlayback : DispatcherObject, ISampleGrabberCB, IDisposable
    {
        /// <summary>
        /// Destination for frame copies in BufferCB. While it is IntPtr.Zero, frames are skipped,
        /// and no position or pending-seek work happens. The memory must hold a full frame: for
        /// example, a 640×480 RGB32 frame is 640*480*4 = 1,228,800 bytes.
        /// </summary>
        private IntPtr _bufferHandle = IntPtr.Zero;
        /// <summary>
        /// Filter names registered with the graph. UpdateAudioFormat finds the audio renderer again
        /// by AUDIORENDERNAME, so that name must match the one BuildGraph used.
        /// </summary>
        protected static string AUDIORENDERNAME = "Editing Audio Render";
        protected static string GRABBERFILTERNAME = "Edting GRABBER Filter";
        /// <summary>
        /// Null when no graph exists. Public operations check it, so they do nothing before
        /// BuildGraph and after Close.
        /// </summary>
        protected IFilterGraph _graph;
        /// <summary>
        /// Incremented for each built graph and sent as the lParam of the notify message.
        /// WndProcHook drops messages carrying another id, which filters out notifications queued
        /// for a graph that has since been released.
        /// </summary>
        private int _graphId;
        /// <summary>
        /// The video and audio pins are kept so UpdateGraph can push new timeline groups without
        /// rebuilding. A null video pin makes the update methods build a fresh graph. The audio pin
        /// stays null when audio could not be set up.
        /// </summary>
        protected NEE.INeEditingEnginePin _neeAudioPin;
        protected INeEditingEngineVideoPin _neeVideoPin;
        protected IPin _grabberPin;
        /// <summary>
        /// Created lazily by NotifyWnd and unhooked in Dispose.
        /// </summary>
        protected HwndSource _notifyWnd;
        /// <summary>
        /// True from a successful SetPosition until the next frame, completion or Play consumes it.
        /// While it is true and less than PENDING_TIMEOUT has passed, async seeks are queued
        /// instead of applied.
        /// </summary>
        private bool _pendingSeeking;
        private long _lastPendingTickCount;
        /// <summary>
        /// Holds queued seeks as a stack, so Pop returns the most recent request and the older ones
        /// are discarded. The initial capacity is 64.
        /// </summary>
        private Stack<SeekItem> _pendingSeeks = new Stack<SeekItem>(0x40);
        /// <summary>
        /// Shared by all instances and created on first use by NeMemoryControl.
        /// </summary>
        private static NEE.INeMemoryControl _neMemoryControl; 
		/// <summary>
		/// One background dispatcher, shared by every instance that CreateObject makes
		/// asynchronously.
		/// </summary>
		private static Dispatcher _dispatcher;
        protected static string NECOLORCONVERTFILTERNAME = "Editing NeColorConvert Filter";
        protected static string NEESOURCEFILTERNAME = "Editing NEE Source Filter";
        protected static string NEFILESOURCEFILTERNAME = "Edting NeFileSource Filter";
        protected static string NEMEDIASOURCEFILTERNAME = "Editing NeMediaSource Filter";
        protected static string NERESIZEFILTERNAME = "Editing NEResize Filter";
        protected static string VIDEORENDERNAME = "Ediiting Video Render";
        /// <summary>
        /// Media type the grabber is told to accept in BuildGraph, which forces the converter side
        /// to deliver RGB32 video.
        /// </summary>
        private static readonly Guid RGB32 = new Guid(0xe436eb7e, 0x524f, 0x11ce, 0x9f, 0x53, 0, 0x20, 0xaf, 11, 0xa7, 0x70);
        private static readonly Guid Video = new Guid(0x73646976, 0, 0x10, 0x80, 0, 0, 170, 0, 0x38, 0x9b, 0x71);
        /// <summary>
        /// Private message id that the graph posts to the notify window; WndProcHook reacts only to
        /// this id.
        /// </summary>
        private const int WM_GRAPH_NOTIFY = 0x40d;
        /// <summary>
        /// Milliseconds, compared against differences of Environment.TickCount in SetPositionAsync.
        /// </summary>
        private const long PENDING_TIMEOUT = 2000L;
        /// <summary>
        /// HRESULT values are compared with COMException.ErrorCode or event parameters. The
        /// unchecked casts are needed because the codes exceed int.MaxValue as unsigned numbers.
        /// </summary>
        private const int E_OUTOFMEMORY = unchecked((int)0x8007000E);
        private const int NERR_NOT_ENOUGH_PHYSICAL_MEMORY = unchecked((int)0xA0070005);
        private const int NERR_MISSING_TRACK_OR_SOURCE = unchecked((int)0xA0070003);
        private const int VFW_E_BUFFERS_OUTSTANDING = unchecked((int)0x80040210);
        private const int VFW_E_CANNOT_CONNECT = unchecked((int)0x80040217);

		/// <summary>
		/// Initial method.
		/// </summary>
        public SamplePlayback()
        {
        }

        /// <summary>
        /// Raised on the thread that calls the Notify method. The calls made from BufferCB run on
        /// the grabber's streaming thread, not the dispatcher.
        /// </summary>
        public event EventHandler<PlaybackEventArgs> MediaEventHappened;

        /// <summary>
        /// Replaces any existing graph with a newly wired one for the timeline. On success it
        /// raises MediaOpened and then VideoUpdated. An OutOfMemoryException is reported as
        /// OutOfMemory with needUndoAction true, and any other exception as MediaFailed. A graph
        /// that fails partway is not released here.
        /// </summary>
        public void BuildGraph(NeTimeline timeline)
        {
            // Throws unless called on the thread that owns this object's dispatcher.
            VerifyAccess();
            // Stops and releases the previous graph first, which raises MediaClosed if one
            // existed.
            Close();
            int hr = 0;
            try
            {
                _graph = new FilterGraph() as IGraphBuilder;
                IBaseFilter neeSourceFilter = new NeEditingEngineFilter() as IBaseFilter;
                NeEditingEngineFilter editingEngineFilter = neeSourceFilter as NeEditingEngineFilter; 

                // Runs before the timeline is loaded. A not-enough-physical-memory result is
                // reported but does not stop the build.
                AdjustMemoryThresholdByTimeLine(timeline);

                editingEngineFilter.LoadTimeline(timeline);

                hr = _graph.AddFilter(neeSourceFilter, NEESOURCEFILTERNAME);
                DsError.ThrowExceptionForHR(hr);

                IBaseFilter grabber = new SampleGrabber() as IBaseFilter;
                hr = _graph.AddFilter(grabber, GRABBERFILTERNAME);
                DsError.ThrowExceptionForHR(hr);

                IBaseFilter converter = new NeColorConvertFilter() as IBaseFilter;
                hr = _graph.AddFilter(converter, NECOLORCONVERTFILTERNAME);
                DsError.ThrowExceptionForHR(hr);

                // Nothing is drawn; frames leave the graph only through the grabber callback.
                IBaseFilter renderer = new NullRenderer() as IBaseFilter;
                hr = _graph.AddFilter(renderer, VIDEORENDERNAME);
                DsError.ThrowExceptionForHR(hr);

                // Audio is optional. Any failure while creating or adding a renderer is logged and
                // the graph continues with video only. AudioRender is tried only when the first
                // object does not expose IBaseFilter.
                bool bAudioRenderer = false;
                IBaseFilter audioRenderer = null;
                try
                {
                    //audio
                    audioRenderer = new NeAudioRender() as IBaseFilter;

                    if (audioRenderer == null)
                    {
                        audioRenderer = new AudioRender() as IBaseFilter;
                    }

                    hr = _graph.AddFilter(audioRenderer, AUDIORENDERNAME);
                    DsError.ThrowExceptionForHR(hr);

                    bAudioRenderer = true;
                }
                catch (Exception e)
                {
                    NVTrace.ExceptionOutput(e);
                }

                // Output pins are found by order: index 0 is the video pin and index 1 the audio
                // pin.
                INeEditingEngineVideoPin pRenderPin = DsFindPin.ByDirection(neeSourceFilter, PinDirection.Output, 0) as INeEditingEngineVideoPin;

                INeEditingEnginePin pRenderPinA = null;
                if (bAudioRenderer)
                {
                    // If there is no second output pin of the engine type, audio is abandoned and
                    // the added renderer is removed further down.
                    pRenderPinA = DsFindPin.ByDirection(neeSourceFilter, PinDirection.Output, 1) as INeEditingEnginePin;
                    if (pRenderPinA == null)
                        bAudioRenderer = false;
                }
                
                _neeVideoPin = pRenderPin;
                _neeAudioPin = pRenderPinA;
                
                IPin neeIn = DsFindPin.ByDirection(converter, PinDirection.Input, 0);

                IPin neOutPin = DsFindPin.ByDirection(converter, PinDirection.Output, 0);
                IPin samIn = DsFindPin.ByDirection(grabber, PinDirection.Input, 0);
                IPin samOut = DsFindPin.ByDirection(grabber, PinDirection.Output, 0);
                _grabberPin = samIn;

                IPin rendIn = DsFindPin.ByDirection(renderer, PinDirection.Input, 0);

                //audio
                IPin soundAudioPin = null;
                if (bAudioRenderer)
                {
                    soundAudioPin = DsFindPin.ByDirection(audioRenderer, PinDirection.Input, 0);
                }

                // In auto-quality mode the engine may drop frames to keep up; otherwise every
                // frame is delivered.
                if (EditingSolution.Configuration.Preview.IsAutoQualityMode)
                {
                    pRenderPin.AutoQualityMode = NAQ_MODE.NAQ_DROPFRAMES;
                }
                else
                {
                    pRenderPin.AutoQualityMode = NAQ_MODE.NAQ_NONE;
                }

                // Connection chain: engine video pin → converter → grabber → null renderer.
                // IGraphBuilder.Connect may insert intermediate filters when the pins do not match
                // directly.
                hr = (_graph as IGraphBuilder).Connect(pRenderPin as IPin, neeIn);
                DsError.ThrowExceptionForHR(hr); 
                // Set before the grabber's input is connected, so that connection can only succeed
                // with RGB32 video.
                AMMediaType mt = new AMMediaType();
                mt.majorType = Video;
                mt.subType = RGB32;

                (grabber as ISampleGrabber).SetMediaType(mt);
                hr = (_graph as IGraphBuilder).Connect(neOutPin, samIn);
                DsError.ThrowExceptionForHR(hr);
                // Reads the format that was actually negotiated (0 is S_OK). It is read as a
                // VideoInfoHeader block, and Width and Height come from its bitmap header. If the
                // query fails, the previous Width and Height remain.
                if ((grabber as ISampleGrabber).GetConnectedMediaType(mt) == 0)
                {
                    VideoInfoHeader header = (VideoInfoHeader)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader));
                    Width = header.BmiHeader.Width;
                    Height = header.BmiHeader.Height;
                }
                // Frees the format block allocated by GetConnectedMediaType.
                DsUtils.FreeAMMediaType(mt);
                hr = (_graph as IGraphBuilder).Connect(samOut, rendIn);
                DsError.ThrowExceptionForHR(hr);

                (grabber as ISampleGrabber).SetBufferSamples(false);
                (grabber as ISampleGrabber).SetOneShot(false);
                (grabber as ISampleGrabber).SetCallback(this, 1);

                //audio
                if (bAudioRenderer)
                {
                    hr = (_graph as IGraphBuilder).Connect(pRenderPinA as IPin, soundAudioPin);
                    DsError.ThrowExceptionForHR(hr);
                }
                else
                {
                    // The renderer was added but cannot be fed, so it is taken out of the graph.
                    if (audioRenderer != null)
                        _graph.RemoveFilter(audioRenderer);
                }

                // A new id for this graph, so notifications from the previous graph are ignored by
                // WndProcHook.
                _graphId++;
                (_graph as IMediaEventEx).SetNotifyWindow(NotifyWnd.Handle, WM_GRAPH_NOTIFY, new IntPtr(_graphId));

                NotifyMediaOpened();
                NotifyVideoUpdated();
                // Seeks queued against the old graph no longer apply.
                ClearPendingSeeks();

            }
            catch (OutOfMemoryException oex)
            {
                NVTrace.ExceptionOutput(oex);
                NotifyOutOfMemory(true);
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
                NotifyMediaFailed(e);
            }
        }

        /// <summary>
        /// A null timeline does nothing. Only the not-enough-physical-memory COM error raises an
        /// event; other COMExceptions are swallowed, and non-COM exceptions propagate to the
        /// caller.
        /// </summary>
        private void AdjustMemoryThresholdByTimeLine(NeTimeline timeline)
        {
            if (null == timeline)
                return;
            try
            {
                if (NeMemoryControl != null)
                {
                    NeMemoryControl.AdjustThresholdByTimeLine(timeline);
                }
            }
            catch (COMException comEx)
            {
                if (comEx.ErrorCode == NERR_NOT_ENOUGH_PHYSICAL_MEMORY)
                {
                    NVTrace.TraceOutput("Not enough physical memory detected.");
                    NotifyNotEnoughPhysicalMemory();
                }
            }
        }

        /// <summary>
        /// Unhooks first so no further graph messages reach this instance, then releases the graph.
        /// </summary>
        public void Dispose()
        {
            if (null != _notifyWnd)
            {
                _notifyWnd.RemoveHook(new HwndSourceHook(this.WndProcHook));
                _notifyWnd = null;
            }
            FreeResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Synchronized locks on this, the same lock WndProcHook takes, so the graph cannot be
        /// released while events are being drained from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected virtual void FreeResources()
        {
            // The graph is stopped before release so streaming has ended when the COM object is
            // let go.
            StopInternal();
            _neeVideoPin = null;
            _neeAudioPin = null;
            _grabberPin = null;
            if (null != _graph)
            {
                Marshal.ReleaseComObject(_graph);
                _graph = null;
                // MediaClosed is raised only when a graph actually existed.
                NotifyMediaClosed();
            }
        }

        /// <summary>
        /// When bAsynchronous is true, the instance is created on the shared background dispatcher.
        /// Its VerifyAccess checks and Dispatcher.BeginInvoke calls then target that thread.
        /// Otherwise, the default constructor runs on the calling thread.
        /// </summary>
        public static T CreateObject<T>(bool bAsynchronous) where T : SamplePlayback
        {
            T playback = default(T);
            if (bAsynchronous)
            {
                if (_dispatcher == null)
                {
                    _dispatcher = DispatcherHelper.CreateDispatcher("NVPlaybackDispather");
                }
                playback = DispatcherHelper.CreateDispatcherObject<T>(_dispatcher);
            }
            else
            {
                playback = Activator.CreateInstance<T>();
            }
            return playback;
        }

        protected virtual void ClearPendingSeeks()
        {
            _pendingSeeking = false;
            _pendingSeeks.Clear();
        }

        /// <summary>
        /// Clears queued seeks, then stops and releases the graph. FreeResources stops again, which
        /// matters only for overrides.
        /// </summary>
        public virtual void Close()
        {
            ClearPendingSeeks();
            StopInternal();
            FreeResources();
        }

        /// <summary>
        /// Returns 0 without a graph. The value is in the graph's seeking time format, which is 100
        /// ns units by default.
        /// </summary>
        protected virtual long GetPosition()
        {
            long position = 0L;
            if (null != _graph)
            {
                (_graph as IMediaSeeking).GetCurrentPosition(out position);
            }
            return position;
        }

        /// <summary>
        /// Each Notify method copies the delegate to a local first, so an unsubscribe between the
        /// null check and the call cannot leave a null to invoke.
        /// </summary>
        protected virtual void NotifyMediaEnded()
        {
            EventHandler<PlaybackEventArgs> mediaEventHappened = this.MediaEventHappened;
            if (mediaEventHappened != null)
            {
                mediaEventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.MediaEnded));
            }
        }

        protected virtual void NotifyMediaClosed()
        {
            EventHandler<PlaybackEventArgs> mediaEventHappened = this.MediaEventHappened;
            if (mediaEventHappened != null)
            {
                mediaEventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.MediaClosed));
            }
        }

        protected virtual void NotifyMediaFailed(Exception e)
        {
            EventHandler<PlaybackEventArgs> mediaEventHappened = this.MediaEventHappened;
            if (mediaEventHappened != null)
            {
                mediaEventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.MediaFailed, e));
            }
        }

        protected virtual void NotifyMediaOpened()
        {
            EventHandler<PlaybackEventArgs> mediaEventHappened = this.MediaEventHappened;
            if (mediaEventHappened != null)
            {
                mediaEventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.MediaOpened));
            }
        }

        protected virtual void NotifyMediaUpdated()
        {
            EventHandler<PlaybackEventArgs> mediaEventHappened = this.MediaEventHappened;
            if (mediaEventHappened != null)
            {
                mediaEventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.MediaUpdated));
            }
        }

        protected virtual void NotifyNotEnoughPhysicalMemory()
        {
            EventHandler<PlaybackEventArgs> mediaEventHappened = this.MediaEventHappened;
            if (mediaEventHappened != null)
            {
                mediaEventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.NotEnoughPhysicalMemory));
            }
        }

        /// <summary>
        /// needUndoAction is true when a build or update ran out of memory, and false when the
        /// graph itself aborted with E_OUTOFMEMORY.
        /// </summary>
        protected virtual void NotifyOutOfMemory(bool needUndoAction)
        {
            EventHandler<PlaybackEventArgs> mediaEventHappened = this.MediaEventHappened;
            if (mediaEventHappened != null)
            {
                mediaEventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.OutOfMemory, needUndoAction));
            }
        }

        protected virtual void NotifyPositionChanged(long position)
        {
            EventHandler<PlaybackEventArgs> mediaEventHappened = this.MediaEventHappened;
            if (mediaEventHappened != null)
            {
                mediaEventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.PositionChanged, position));
            }
        }

        protected virtual void NotifyStateChanged(PlaybackState state)
        {
            EventHandler<PlaybackEventArgs> mediaEventHappened = this.MediaEventHappened;
            if (mediaEventHappened != null)
            {
                mediaEventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.StateChanged, state));
            }
        }

        protected virtual void NotifyVideoUpdated()
        {
            EventHandler<PlaybackEventArgs> mediaEventHappened = this.MediaEventHappened;
            if (mediaEventHappened != null)
            {
                mediaEventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.VideoUpdated));
            }
        }

        /// <summary>
        /// Runs on this object's dispatcher, posted by WndProcHook. On Complete it reports
        /// MediaEnded, then applies any held seek asynchronously. For ErrorAbort only E_OUTOFMEMORY
        /// is reported. Every other code is ignored.
        /// </summary>
        protected virtual void OnMediaEvent(EventCode code, int param1, int param2)
        {
            switch (code)
            {
                case EventCode.Complete:
                    {
                        NotifyMediaEnded();
                        SeekLastPending(true);
                        return;
                    }
                case EventCode.ErrorAbort:
                    if (param1 == E_OUTOFMEMORY)
                    {
                        NotifyOutOfMemory(false);
                    }
                    return;

                default:
                    break;
            }
        }

        /// <summary>
        /// The HRESULT of Pause is not checked; Paused is reported whenever a graph exists.
        /// </summary>
        public virtual void Pause()
        {
            if (null != _graph)
            {
                (_graph as IMediaControl).Pause();
                NotifyStateChanged(PlaybackState.Paused);
            }
        }

        public virtual void Play()
        {
            if (null != _graph)
            {
                // Applies the newest held seek synchronously before Run, so playback starts at the
                // last requested position.
                SeekLastPending(false);
                (_graph as IMediaControl).Run();
                NotifyStateChanged(PlaybackState.Running);
            }
        }

        /// <summary>
        /// Clamps the position to the range 0 to Duration. For example, with Duration 50,000,000, a
        /// request of 60,000,000 becomes 50,000,000 and a request of -5 becomes 0. Without a graph,
        /// Duration is 0, so every request clamps to 0.
        /// </summary>
        public virtual void Seek(long position, bool async)
        {
            if (position < 0L)
            {
                position = 0L;
            }
            if (position > this.Duration)
            {
                position = this.Duration;
            }
            if (async)
            {
                // A stop value of -1 with NoPositioning leaves the stop position unchanged; only
                // the current position moves.
                SeekItem item = new SeekItem(position, AMSeekingSeekingFlags.AbsolutePositioning, -1L, AMSeekingSeekingFlags.NoPositioning);
                SetPositionAsync(item);
            }
            else
            {
                SeekItem item = new SeekItem(position, AMSeekingSeekingFlags.AbsolutePositioning, -1L, AMSeekingSeekingFlags.NoPositioning);
                SetPosition(item);
            }
        }

        /// <summary>
        /// A relative seek of 0 re-seeks the current position, which makes the graph deliver a
        /// fresh frame. It is dropped when other seeks are already queued.
        /// </summary>
        public virtual void SeekCurrent()
        {
            SeekItem item = new SeekItem(0L, AMSeekingSeekingFlags.RelativePositioning, -1L, AMSeekingSeekingFlags.NoPositioning);
            SetPositionAsync(item);
        }

        /// <summary>
        /// Acts only while a seek is pending. It pops the newest queued item, discards the rest and
        /// applies it. A successful apply marks a new pending seek, so queued requests drain at one
        /// per delivered frame. The async path posts to the dispatcher because BufferCB calls it
        /// from the streaming thread.
        /// </summary>
        protected virtual void SeekLastPending(bool async)
        {
            if (async)
            {
                base.Dispatcher.BeginInvoke(new Action(delegate() {
                    if (_pendingSeeking)
                    {
                        _pendingSeeking = false;
                        if (_pendingSeeks.Count > 0)
                        {
                            SetPosition(_pendingSeeks.Pop());
                            _pendingSeeks.Clear();
                        }
                    }
                }));
            }
            else if (_pendingSeeking)
            {
                _pendingSeeking = false;
                if (_pendingSeeks.Count > 0)
                {
                    SetPosition(_pendingSeeks.Pop());
                    _pendingSeeks.Clear();
                }
            }
        }

        public void SetEditingMode(bool isEnabled)
        {
            VerifyAccess();
            if (null != _neeVideoPin)
            {
                // The engine mode lives on the filter that owns the video pin. Without a built
                // graph this method does nothing.
                INeEditingEngineModeEx engine = _neeVideoPin.Filter as INeEditingEngineModeEx;
                if (isEnabled)
                {
                    engine.EngineMode = NES_EngineMode.NEMODE_EDITING;
                }
                else
                {
                    engine.EngineMode = NES_EngineMode.NEMODE_REGULAR;
                }
            }
        }

        /// <summary>
        /// Drops everything queued, then seeks. Only an HRESULT of exactly 0 marks the seek as
        /// pending and records the tick count. A failure, or another success code, leaves nothing
        /// pending, so the next async seek is applied at once.
        /// </summary>
        protected virtual void SetPosition(SeekItem item)
        {
            ClearPendingSeeks();
            if (null != _graph)
            {
                int hr = (_graph as IMediaSeeking).SetPositions(new DsLong(item.Current), item.CurrentFlags, new DsLong(item.Stop), item.StopFlags);
                if (hr == 0)
                {
                    _pendingSeeking = true;
                    _lastPendingTickCount = Environment.TickCount;
                }
            }
        }

        /// <summary>
        /// For example, a seek succeeded at tick 10,000. A request at 11,500 gives 1,500 ≤ 2000 and
        /// is queued; a request at 12,100 gives 2,100 &gt; 2000 and is applied immediately.
        /// Relative requests are dropped only when the stack already holds items.
        /// </summary>
        protected virtual void SetPositionAsync(SeekItem item)
        {
            if (_pendingSeeking && (Environment.TickCount - _lastPendingTickCount) <= PENDING_TIMEOUT)
            {
                if ((_pendingSeeks.Count > 0) && (item.CurrentFlags == AMSeekingSeekingFlags.RelativePositioning))
                {
                    return;
                }
                _pendingSeeks.Push(item);
            }
            else
            {
                SetPosition(item);
            }
        }

        /// <summary>
        /// Stopped is reported even when no graph exists.
        /// </summary>
        public virtual void Stop()
        {
            StopInternal();
            NotifyStateChanged(PlaybackState.Stopped);
        }

        /// <summary>
        /// Returns only after the graph reports Stopped, polling with a 2 ms timeout, or when Stop
        /// or GetState fails. Callers can then disconnect pins or release the graph.
        /// </summary>
        protected virtual void StopInternal()
        {
            if (null != _graph)
            {
                FilterState state;
                if ((_graph as IMediaControl).Stop() < 0)
                {
                    return;
                }
                (_graph as IMediaControl).GetState(2, out state);
                while (state != FilterState.Stopped)
                {
                    if ((_graph as IMediaControl).GetState(2, out state) < 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds only the audio branch for a new timeline and leaves video untouched. Without a
        /// graph, it builds one. The graph is left stopped, raising Stopped, so the caller must
        /// Play again. When there is no audio pin, only MediaUpdated is raised.
        /// </summary>
        public void UpdateAudioFormat(NeTimeline timeline)
        {
            VerifyAccess();

            if (null == _neeVideoPin)
            {
                BuildGraph(timeline);
                return;
            }
            try
            {
                if (null != _neeAudioPin)
                {
                    // The graph must be stopped before a pin can be disconnected in DirectShow.
                    Stop();
                    _graph.Disconnect(_neeAudioPin as IPin);
                    AdjustMemoryThresholdByTimeLine(timeline);

                    // Group 1 of the timeline feeds audio; group 0 feeds video, as in UpdateGraph.
                    _neeAudioPin.UpdateTimelineGroup(timeline.GetGroup(1)); 

                    int hr;

                    IBaseFilter filter;
                    // If BuildGraph removed the audio renderer, it is not found here and no audio
                    // is reconnected.
                    hr = this._graph.FindFilterByName(AUDIORENDERNAME, out filter);
                    if( hr >= 0 && null != filter)
                    {
                        hr = this._graph.RemoveFilter(filter);
                        Marshal.ReleaseComObject(filter);
                        filter = null;

                        try
                        {
                            // A new renderer replaces the old one, so the connection is
                            // renegotiated with the updated audio format. Failures inside this
                            // block are only logged.
                            filter = new NeAudioRender() as IBaseFilter;
                            if( filter == null)
                            {
                                filter = new AudioRender() as IBaseFilter;
                            }
                            
                            hr = _graph.AddFilter(filter, AUDIORENDERNAME);
                            DsError.ThrowExceptionForHR(hr);
                            IPin sdPin = DsFindPin.ByDirection(filter, PinDirection.Input, 0);
                            if( null != sdPin )
                            {
                                // ConnectDirect with a null media type inserts no intermediate
                                // filters. Its HRESULT is not checked.
                                hr = _graph.ConnectDirect(_neeAudioPin as IPin, sdPin, null);
                            }
                        }
                        catch (Exception e)
                        {
                            NVTrace.ExceptionOutput(e);
                        }                        
                    }
                }

                NotifyMediaUpdated();
            }
            catch (COMException comEx)
            {
                if (comEx.ErrorCode == VFW_E_BUFFERS_OUTSTANDING)
                {
                    NVTrace.ErrorOutput("One or more buffers are still active in render.");
                    NotifyMediaFailed(comEx);
                }
                else if (comEx.ErrorCode == VFW_E_CANNOT_CONNECT)
                {
                    NVTrace.ErrorOutput("No combination of filters could be found to connect the two filters.");
                    NotifyMediaFailed(comEx);
                }
                else if (NERR_MISSING_TRACK_OR_SOURCE == comEx.ErrorCode)
                {
                    NVTrace.TraceOutput("The track or source is missing in coming timeline group, it can be safely ignore.");
                }
                else
                {
                    NVTrace.ExceptionOutput(comEx);
                    NotifyMediaFailed(comEx);
                }
            }
            catch (OutOfMemoryException importantEx)
            {
                NVTrace.ExceptionOutput(importantEx);
                NotifyOutOfMemory(true);
            }
            catch (ArgumentException argsEx)
            {
                NVTrace.ExceptionOutput(argsEx);
                NotifyMediaFailed(argsEx);
            }
        }

        /// <summary>
        /// Pushes new timeline groups into the existing pins without rebuilding or stopping the
        /// graph. Queued seeks are dropped first. A missing track or source is logged but not
        /// reported as a failure; other exceptions raise MediaFailed.
        /// </summary>
        public void UpdateGraph(NeTimeline timeline)
        {
            VerifyAccess();

            if (null == _neeVideoPin)
            {
                BuildGraph(timeline);
                return;
            }

            try
            {
                ClearPendingSeeks();
                AdjustMemoryThresholdByTimeLine(timeline);

                if (null != _neeVideoPin)
                {
                    _neeVideoPin.UpdateTimelineGroup(timeline.GetGroup(0));
                    NotifyVideoUpdated();
                }

                if (null != _neeAudioPin)
                {
                    _neeAudioPin.UpdateTimelineGroup(timeline.GetGroup(1));
                }

                NotifyMediaUpdated();
            }
            catch (OutOfMemoryException oex)
            {
                NVTrace.ExceptionOutput(oex);
                NotifyOutOfMemory(true);
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
                if (!(e is COMException && ((COMException)e).ErrorCode == NERR_MISSING_TRACK_OR_SOURCE))
                    NotifyMediaFailed(e);
                return;
            }
        }

        /// <summary>
        /// Not selected by SetCallback in BuildGraph; returning 0 (S_OK) lets streaming continue.
        /// </summary>
        public int SampleCB(double sampleTime, IntPtr sample)
        {
            return 0;
        }

        /// <summary>
        /// Runs on the grabber's streaming thread for each frame. It copies bufferLen bytes,
        /// reports the graph position from this thread, and posts any held seek to the dispatcher.
        /// Returning 0 keeps streaming.
        /// </summary>
        public int BufferCB(double sampleTime, IntPtr buffer, int bufferLen)
        {
            if (_bufferHandle != IntPtr.Zero)
            {
                CopyMemory(_bufferHandle, buffer, bufferLen);
                this.NotifyPositionChanged(this.GetPosition());
                SeekLastPending(true);
            }
            return 0;
        }

        /// <summary>
        /// RtlMoveMemory copies correctly even when the source and destination overlap.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        private static extern void CopyMemory(IntPtr Destination, IntPtr Source, [In] int Length);

        /// <summary>
        /// Runs on the thread that owns the notify window. Under the same lock as FreeResources, it
        /// drains every queued event with a zero timeout. Each event's code and parameters are
        /// copied into locals before FreeEventParams releases them, because the posted delegate
        /// runs later on this object's dispatcher. handled stays false.
        /// </summary>
        private IntPtr WndProcHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
            ref bool handled)
        {
            lock (this)
            {
            if (msg == WM_GRAPH_NOTIFY && (lParam == (IntPtr)this._graphId) && this._graph != null)
            {
                IntPtr p1, p2;
                EventCode code = EventCode.Complete;
                while ((this._graph as IMediaEventEx).GetEvent(out code, out p1, out p2, 0) == 0)
                {
                    EventCode intCode = code;
                    // The parameters are narrowed to int when OnMediaEvent is called.
                    Int64 param1 = p1.ToInt64();
                    Int64 param2 = p2.ToInt64();

                    Dispatcher.BeginInvoke(new Action(delegate() 
                        {
                            this.OnMediaEvent(intCode, (int)param1, (int)param2);
                        }));

                    (this._graph as IMediaEventEx).FreeEventParams(code, p1, p2);
                }
            }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The window is created synchronously on the application dispatcher, so graph messages are
        /// pumped there whichever thread asks. WindowStyle 0 creates a window that is not shown.
        /// Application.Current must exist. The hook is added once, right after creation.
        /// </summary>
        public virtual HwndSource NotifyWnd
        {
            get
            {
                if (null == this._notifyWnd)
                {                    
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        HwndSourceParameters parameters = new HwndSourceParameters("SamplePlayerNotifyWindow");
                        parameters.WindowStyle = 0;
                        this._notifyWnd = new HwndSource(parameters);                        
                    }));
                    this._notifyWnd.AddHook(new HwndSourceHook(this.WndProcHook));
                }
                return _notifyWnd;
            }
        }

        /// <summary>
        /// Returns 0 without a graph; Seek uses it as the upper bound when clamping.
        /// </summary>
        public virtual long Duration
        {
            get
            {
                long length = 0L;
                if (null != _graph)
                {
                    (_graph as IMediaSeeking).GetDuration(out length);
                }
                return length;
            }
        }

        /// <summary>
        /// Set in BuildGraph from the format the grabber negotiated.
        /// </summary>
        public int Width
        {
            get;
            set;
        }

        public int Height
        {
            get;
            set;
        }

        /// <summary>
        /// Setting this to IntPtr.Zero stops frame copies and the per-frame position and seek
        /// handling in BufferCB.
        /// </summary>
        public IntPtr BufferHanle
        {
            get { return _bufferHandle; }
            set { _bufferHandle = value; }
        }

        /// <summary>
        /// Created on first access and shared by every instance; AdjustMemoryThresholdByTimeLine is
        /// its consumer.
        /// </summary>
        public static NEE.INeMemoryControl NeMemoryControl
        {
            get
            {
                if (_neMemoryControl == null)
                {
                    _neMemoryControl = new NEE.NeMemoryControlCenterClass();
                }
                return _neMemoryControl;
            }
        }

        /// <summary>
        /// COM interop declaration: methods bind by vtable slot order, so their order must not
        /// change. PreserveSig returns each HRESULT instead of throwing.
        /// </summary>
        [ComImport, Guid("6B652FFF-11FE-4FCE-92AD-0266B5D7C78F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface ISampleGrabber
        {
            [PreserveSig]
            int SetOneShot([In, MarshalAs(UnmanagedType.Bool)] bool oneShot);

            [PreserveSig]
            int SetMediaType([In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType mediaType);

            [PreserveSig]
            int GetConnectedMediaType([Out, MarshalAs(UnmanagedType.LPStruct)] AMMediaType mediaType);

            [PreserveSig]
            int SetBufferSamples([In, MarshalAs(UnmanagedType.Bool)] bool bufferThem);

            [PreserveSig]
            int GetCurrentBuffer(ref int bufferSize, IntPtr buffer);

            [PreserveSig]
            int GetCurrentSample(IntPtr sample);

            [PreserveSig]
            int SetCallback(ISampleGrabberCB callback, int whichMethodToCallback);
        }
        /// <summary>
        /// Declared with the same interface id as ISampleGrabber. Calls through it bind by slot
        /// position, not by method name.
        /// </summary>
        [ComImport, Guid("6B652FFF-11FE-4FCE-92AD-0266B5D7C78F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IGrabberSample
        {
            [PreserveSig]
            int SetAcceptedMediaType([In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType mediaType);

            [PreserveSig]
            int GetConnectedMediaType([Out, MarshalAs(UnmanagedType.LPStruct)] AMMediaType mediaType);

            [PreserveSig]
            int SetBufferSamples([In, MarshalAs(UnmanagedType.Bool)] bool bufferThem);

            [PreserveSig]
            int GetCurrentBuffer(ref int bufferSize, IntPtr buffer);

            [PreserveSig]
            int GetCurrentSample(IntPtr sample);

            [PreserveSig]
            int SetCallback(ISampleGrabberCB callback, int whichMethodToCallback);
        }

        
        /// <summary>
        /// Sequential layout must match the native format block so PtrToStructure in BuildGraph
        /// reads BmiHeader at the correct offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential), ComVisible(false)]
        internal struct VideoInfoHeader
        {
            public DsRect SrcRect;
            public DsRect TargetRect;
            public int BitRate;
            public int BitErrorRate;
            public long AverageTimePerFrame;
            public BitmapInfoHeader BmiHeader;
        }

        /// <summary>
        /// The extended format layout, with interlace, copy-protection and picture aspect fields
        /// placed before the bitmap header.
        /// </summary>
        [StructLayout(LayoutKind.Sequential), ComVisible(false)]
        internal struct VideoInfoHeader2
        {
            public DsRect rcSource;
            public DsRect rcTarget;
            public int dwBitRate;
            public int dwBitErrorRate;
            public long AvgTimePerFrame;
            public int dwInterlaceFlags;
            public int dwCopyProtectFlags;
            public int dwPictAspectRatioX;
            public int dwPictAspectRatioY;
            public int dwReserved1;
            public int dwReserved2;
            public BitmapInfoHeader bmiHeader;
        }

        /// <summary>
        /// One SetPositions request: a current and stop value, each with its seeking flags. It is
        /// queued by SetPositionAsync and applied by SetPosition.
        /// </summary>
        protected class SeekItem
        {
            public SeekItem(long current, AMSeekingSeekingFlags currFlags, long stop, AMSeekingSeekingFlags stopFlags)
            {
                this.Current = current;
                this.CurrentFlags = currFlags;
                this.Stop = stop;
                this.StopFlags = stopFlags;
            }

            public long Current
            {
                get;
                set;
            }

            public AMSeekingSeekingFlags CurrentFlags
            {
                get;
                set;
            }

            public long Stop
            {
                get;
                set;
            }

            public AMSeekingSeekingFlags StopFlags
            {
                get;
                set;
            }
        }
    }
}
