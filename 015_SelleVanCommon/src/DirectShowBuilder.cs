/*
 * Builds and drives DirectShow filter graphs for preview and playback, and exposes each graph as a
 * player bound to a dispatcher thread. A subclass creates a source with CreateEditingEngineFilter
 * or CreateNeFileSrcXFilter, chains processing filters with the Connect helpers, attaches a
 * renderer, and then calls SetupFilterGraph so graph events reach a hidden window and the duration
 * is cached. Properties and transport calls run their work through this object's Dispatcher. Graph
 * events, grabbed frames and VMR9 presentations are posted back to that dispatcher and reported
 * through MediaEventHappened. Seeks can be queued while one is pending, and only the latest is
 * replayed once a frame is presented or the stream completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Interop;
using SelleVan.Common.Interop;
using NEE;
using NeGA;

namespace SelleVan.Common
{
    /// <summary>
    /// One instance owns one filter graph, its source filter and pins, an optional VMR9 allocator
    /// and a hidden notification window. It is also the callback target for both the sample grabber
    /// and the NE video renderer.
    /// </summary>
    internal class DirectShowBuilder : DispatcherObject,IDisposable,INeSampleGrabberCB,ISampleGrabberCB
    {
        private delegate object GetPlayer();
        /// <summary>
        /// Delegate type for the property getters, so each getter's lambda can be passed to
        /// DispatcherExtension.TryInvoke and the returned object cast back to the property type.
        /// </summary>
        protected delegate object GetProperty();
        /// <summary>
        /// Filter names passed to AddFilter. Every video renderer is added under VIDEORENDERNAME,
        /// and that name is how UpdateHWndPosition, RepaintVideo and DisplayModeChanged later find
        /// it with FindFilterByName.
        /// </summary>
        internal  static string AUDIORENDERNAME = "Editing Audio Render";
        internal  static string VIDEORENDERNAME = "Editing Video Render";
        internal  static string NEESOURCEFILTERNAME = "Editing NEE Source Filter";
        internal static string NECOLORCONVERTFILTERNAME = "Editing NeColorConvert Filter";
        internal static string NERESIZEFILTERNAME = "Editing NEResize Filter";
        internal static string NEDEINTERLACEFILTER = "Editing NeDeinterlace Filter";
        internal static string NEMEDIASOURCEFILTERNAME = "Editing NeMediaSource Filter";
        internal static string NEFILESOURCEFILTERNAME = "Edting NeFileSource Filter";
        internal static string GRABBERFILTERNAME = "Edting GRABBER Filter";
        /// <summary>
        /// Major type and subtype GUIDs given to the sample grabber in ConnectGrabberFilter, so the
        /// grabber's input accepts only RGB32 video.
        /// </summary>
        private static readonly Guid Video = new Guid(0x73646976, 0, 0x10, 0x80, 0, 0, 0xAA, 0, 0x38, 0x9B, 0x71);
        private static readonly Guid RGB32 = new Guid(0xE436EB7E, 0x524F, 0x11CE, 0x9F, 0x53, 0, 0x20, 0xAF, 0x0B, 0xA7, 0x70);

        /// <summary>
        /// Reads a window's screen rectangle; ConnectVMRHwnd uses its width and height to size the
        /// first video destination.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern bool GetWindowRect(IntPtr hwnd, [Out] DsRect rect);

        /// <summary>
        /// Private message that the graph posts to the hidden window. 0x0400 is WM_USER, so this is
        /// WM_USER + 13, and WndProcHook matches on it.
        /// </summary>
        private const int WM_GRAPH_NOTIFY = 0x0400 + 13;
        /// <summary>
        /// DirectShow reference time counts 100-nanosecond units, so one second is 10,000,000. It
        /// is used for sample-time conversion and for the four-second fallback in SetPosition.
        /// </summary>
        protected const long DSHOW_ONE_SECOND_UNIT = 10000000;
        /// <summary>
        /// IBasicAudio volume runs from -10000 (silence) to 0 (full) in hundredths of a decibel,
        /// and the Volume property maps this range linearly onto 0..1.
        /// </summary>
        private const int DSHOW_VOLUME_SILENCE = -10000;
        private const int DSHOW_VOLUME_MAX = 0;
        /// <summary>
        /// IBasicAudio balance spans -10000 to 10000; the Balance property divides by this value to
        /// get -1..1.
        /// </summary>
        private const int DSHOW_BALACE_MAX_ABS = 10000;
        /// <summary>
        /// Shared counter from which each instance draws its GraphInstanceId. It is incremented
        /// with Interlocked, so instances that read it at the same time still get distinct ids.
        /// </summary>
        private static int GRAPH_INSTANCES;

        /// <summary>
        /// Dispatcher shared by every instance made with CreateHandler(true). It is created on the
        /// first asynchronous request and then reused.
        /// </summary>
        private static Dispatcher _dispatcher;

        #region process memory controlor

        /// <summary>
        /// Created on first access and shared by all builders. SetRemainMemory and
        /// AdjustMemoryThresholdByTimeLine both reach it through the property below.
        /// </summary>
        private static INeMemoryControl _neMemoryControl;
        public static INeMemoryControl NeMemoryControl
        {
            get
            {
                if (_neMemoryControl == null)
                {
                    _neMemoryControl = new NeMemoryControlCenterClass();
                }

                return _neMemoryControl;
            }
        }

        /// <summary>
        /// set Remain Memory
        /// </summary>
        /// <param name="mb"></param>
        /// <returns>Ret: The actually memory size remain (>= mb);Memory size NOT remain when
        ///          Ret &lt; mb.When ret == -1 means we get an exception;Otherwise ret >= mb</returns>
        public static int SetRemainMemory(int mb)
        {
            try
            {
                INeMemoryControl ctrl = NeMemoryControl;
                if (ctrl != null)
                {
                    int ret = 0;

                    // ret receives the size the control reports, and the method returns it
                    // unchanged. The method falls through to -1 both when the control is null and
                    // when an exception is caught and traced.
                    ctrl.SetRemainMemorySize(mb, out ret);

                    return ret;
                }
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
            }
            return -1;
        }


        /// <summary>
        /// Lets the memory control tune its threshold to the timeline before the timeline is
        /// loaded. Only COMException is caught: the one error code checked below raises
        /// NotifyNotEnoughPhysicalMemory, other COM errors are ignored, and any other exception
        /// type reaches CreateEditingEngineFilter, whose handler releases its partial state.
        /// </summary>
        protected void AdjustMemoryThresholdByTimeLine(NeTimeline timeline)
        {
            if (timeline != null)
            {
                try
                {
                    if (NeMemoryControl != null)
                    {
                        NeMemoryControl.AdjustThresholdByTimeLine(timeline);
                    }
                }
                catch (COMException e)
                {
                    //Error: physical memory size is too small
                    if (e.ErrorCode == -1610088443)
                    {
                        NVTrace.TraceOutput("Not enough physical memory detected."); ;

                        NotifyNotEnoughPhysicalMemory();
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Holds the arguments for one IMediaSeeking.SetPositions call, so a seek can be queued in
        /// _pendingSeeks and replayed later by SeekLastPending.
        /// </summary>
        protected class SeekItem
        {
            public SeekItem(long current, AMSeekingSeekingFlags currFlags,
                            long stop, AMSeekingSeekingFlags stopFlags)
            {
                Current = current;
                CurrentFlags = currFlags;
                Stop = stop;
                StopFlags = stopFlags;
            }

            public long Current { get; set; }

            public AMSeekingSeekingFlags CurrentFlags { get; set; }

            public long Stop { get; set; }

            public AMSeekingSeekingFlags StopFlags { get; set; }
        }

        #region Fields

        /// <summary>
        /// Set only by Dispose(true) after FreeResources. Close frees the same resources but leaves
        /// this flag false.
        /// </summary>
        private bool _disposed;
        protected HiddenWindow _hwnd;
        private int? _graphInstanceId;

        /// <summary>
        /// True from a successful SetPositions until the next presented frame or completion event
        /// runs SeekLastPending. While it is true and recent, SetPositionAsync queues seeks instead
        /// of issuing them.
        /// </summary>
        private bool _pendingSeeking;
        /// <summary>
        /// Environment.TickCount, in milliseconds, when the last seek was issued or queued.
        /// SetPositionAsync ignores a pending flag once this is more than 10000 ms old.
        /// </summary>
        private long _lastPendingTickCount;

        protected IFilterGraph _graph;
        protected INeEditingEngineVideoPin _neeVideoPin;
        protected INeEditingEnginePin _neeAudioPin;
        protected IBaseFilter _sourceFilter;
        /// <summary>
        /// Passed as the user id to AdviseSurfaceAllocator when ConnectVMR9CusAllc attaches a
        /// custom VMR9 allocator.
        /// </summary>
        readonly IntPtr _userId = new IntPtr(unchecked((int)0xDEADBEEF));  // For VMR9 negotiation        
        public IntPtr HWndVideo = IntPtr.Zero;
        /// <summary>
        /// Queued seeks. Only the top item, the most recent one, is ever replayed, and the rest are
        /// discarded.
        /// </summary>
        private Stack<SeekItem> _pendingSeeks = new Stack<SeekItem>(64);
        /// <summary>
        /// Shared media state: the duration, frame duration, resolution and aspect ratio recorded
        /// while connecting, plus the bitmap that grabber callbacks update. The custom allocator
        /// receives this same instance.
        /// </summary>
        protected PresentHelper _presentHelper = new PresentHelper(1);

        /// <summary>
        /// Current VMR9 allocator, if any. RegisterCustomAllocator subscribes to its
        /// OnPresentImage, and FreeCustomAllocator unsubscribes from it and disposes it.
        /// </summary>
        private VMR9CustomAllocator _customAllocator;

        #endregion

        #region Properties

        /// <summary>
        /// Single event for all playback notifications. The Notify methods copy the delegate to a
        /// local before the null check, so an unsubscribe between the check and the call cannot
        /// leave them calling null.
        /// </summary>
        public event EventHandler<PlaybackEventArgs> MediaEventHappened;

        /// <summary>
        /// Null until both a source filter and a video pin exist. Otherwise it is the video pin
        /// cast to INeBackgroundRendering, which is null if the pin does not implement that
        /// interface.
        /// </summary>
        public INeBackgroundRendering NeBRendering
        {
            get
            {
                if (_sourceFilter == null || _neeVideoPin == null)
                {
                    return null;
                }

                return _neeVideoPin as INeBackgroundRendering;
            }
        }

        /// <summary>
        /// Each getter below runs its lambda through DispatcherExtension.TryInvoke with this
        /// object's Dispatcher and unboxes the result. Duration is the value cached by
        /// SetMediaSeekingInterface, and it is 0 when no seeking interface was available.
        /// </summary>
        public virtual long Duration
        {
            get
            {               
                return (long)DispatcherExtension.TryInvoke(Dispatcher,
                    new GetProperty(() =>
                    {                        
                        return _presentHelper.Duration;
                    }));
            }
        }

        /// <summary>
        /// Reads the graph's current position in the time format set by SetMediaSeekingInterface,
        /// which is 100 ns units; it is 0 when there is no graph.
        /// </summary>
        public virtual long Position
        {
            get
            {                
                return (long)DispatcherExtension.TryInvoke(Dispatcher,
                    new GetProperty(() =>
                    {
                        long position = 0;
                        if (_graph != null)
                        {
                            (_graph as IMediaSeeking).GetCurrentPosition(out position);
                        }

                        return position;
                    }));
            }
        }

        /// <summary>
        /// Assigned on first read and fixed afterwards. It is passed as the lParam of
        /// SetNotifyWindow, so WndProcHook drains events only for this graph. For example, the
        /// third instance to read it gets 3.
        /// </summary>
        protected virtual int GraphInstanceId
        {
            get
            {
                if (_graphInstanceId.HasValue)
                {
                    return _graphInstanceId.Value;
                }

                _graphInstanceId = Interlocked.Increment(ref GRAPH_INSTANCES);
                return _graphInstanceId.Value;
            }
        }
        
        /// <summary>
        /// Filled in only by ConnectGrabberFilter, ConnectNeVideoRender and ConnectVMR9CusAllc;
        /// other pipelines leave the previous value in place.
        /// </summary>
        public virtual Size Resolution
        {
            get
            {                
                return (Size)DispatcherExtension.TryInvoke(Dispatcher,
                    new GetProperty(() =>
                    {                        
                        return _presentHelper.Resolution;
                    }));
            }
        }

        /// <summary>
        /// Picture aspect ratio read from the VideoInfoHeader2 of whichever upstream connection was
        /// parsed last.
        /// </summary>
        public virtual Size AspectRatio
        {
            get
            {                
                return (Size)DispatcherExtension.TryInvoke(Dispatcher,
                   new GetProperty(() =>
                   {
                       return _presentHelper.AspectRatio;
                   }));
            }
        }

        public virtual double Volume
        {
            get
            {                
                return (double)DispatcherExtension.TryInvoke(Dispatcher,
                    new GetProperty(() =>
                    {
                        if (_graph == null)
                        {
                            return 0d;
                        }

                        int volume = 0;
                        (_graph as IBasicAudio).get_Volume(out volume);
                        // Shifts -10000..0 up to 0..10000 and then divides by 10000. For example,
                        // -2500 becomes 7500 and then 0.75.
                        volume -= DSHOW_VOLUME_SILENCE;

                        return volume / (double)(DSHOW_VOLUME_MAX - DSHOW_VOLUME_SILENCE);
                    }));
            }
            set
            {
                DispatcherExtension.TryInvoke(Dispatcher,
                    new Action(() =>
                    {
                        if (_graph == null)
                        {
                            return;
                        }

                        // Values at or below 0 map to silence and values at or above 1 map to full
                        // volume. In between, the getter's mapping is inverted: 0.75 gives (1 -
                        // 0.75) * -10000 = -2500, and reading that back returns 0.75.
                        if (value <= 0)
                        {
                            (_graph as IBasicAudio).put_Volume(DSHOW_VOLUME_SILENCE);
                        }
                        else if (value >= 1)
                        {
                            (_graph as IBasicAudio).put_Volume(DSHOW_VOLUME_MAX);
                        }
                        else
                        {
                            int volume = (int)((1 - value) * (double)DSHOW_VOLUME_SILENCE);
                            (_graph as IBasicAudio).put_Volume(volume);
                        }
                    }));
            }
        }

        /// <summary>
        /// Playback rate taken from IMediaSeeking, or 1 when there is no graph. The setter passes
        /// the value straight to SetRate and ignores its result.
        /// </summary>
        public virtual double SpeedRatio
        {
            get
            {                
                return (double)DispatcherExtension.TryInvoke(Dispatcher,
                   new GetProperty(() =>
                   {
                       double retVal = 1;
                       if (_graph != null)
                       {
                           (_graph as IMediaSeeking).GetRate(out retVal);
                       }

                       return retVal;
                   }));
            }
            set
            {
                DispatcherExtension.TryInvoke(Dispatcher,
                    new Action(() =>
                        {
                            if (_graph != null)
                            {
                                (_graph as IMediaSeeking).SetRate(value);
                            }
                        }));                
            }
        }

        public virtual double Balance
        {
            get
            {              
                return (double)DispatcherExtension.TryInvoke(Dispatcher,
                    new GetProperty(() =>
                        {
                            if (_graph == null)
                            {
                                return 0d;
                            }

                            int balance = 0;
                            (_graph as IBasicAudio).get_Balance(out balance);
                            return balance / (double)DSHOW_BALACE_MAX_ABS;
                        }));
            }
            set
            {
                DispatcherExtension.TryInvoke(Dispatcher,
                    new Action(() =>
                        {
                            if (_graph == null)
                            {
                                return;
                            }
                            // Scales -1..1 to the IBasicAudio range; for example, 0.5 becomes 5000
                            // and -0.25 becomes -2500. The getter divides by 10000 to reverse
                            // this.
                            int iValue = (int)(value * DSHOW_BALACE_MAX_ABS);
                            (_graph as IBasicAudio).put_Balance(iValue);
                        }));                
            }
        }

        /// <summary>
        /// True only when the graph reports absolute seeking; a graph that reports only other
        /// seeking capabilities gives false.
        /// </summary>
        public virtual bool CanSeek
        {
            get
            {                
                return (bool)DispatcherExtension.TryInvoke(Dispatcher,
                    new GetProperty(() =>
                        {
                            if (_graph != null)
                            {
                                AMSeekingSeekingCapabilities caps;
                                (_graph as IMediaSeeking).GetCapabilities(out caps);
                                if ((caps & AMSeekingSeekingCapabilities.CanSeekAbsolute) != 0)
                                {
                                    return true;
                                }
                            }

                            return false;
                        }));
            }
        }

        /// <summary>
        /// Unlike the other properties, this one does not go through the dispatcher. GetState waits
        /// at most 2 ms, so a state still in transition is returned as reported, and Stopped is
        /// returned when there is no graph.
        /// </summary>
        internal virtual FilterState FilterState
        {
            get
            {
                FilterState state = FilterState.Stopped;
                if (_graph != null)
                {
                    (_graph as IMediaControl).GetState(2, out state);
                }

                return state;
            }
        }

        #endregion Properties
        #region Constructor
        /// <summary>
        /// Nothing is built here. CreateHandler chooses the owning thread, and subclasses build the
        /// graph later.
        /// </summary>
        public DirectShowBuilder()
        {
        }
        #endregion Constructor

        #region Destructor
        /// <summary>
        /// Calls the public Dispose, which only posts Dispose(true) to the dispatcher; the
        /// finalizer itself releases nothing directly.
        /// </summary>
        ~DirectShowBuilder()
        {
            Dispose();
        }

        #endregion Destructor
        /// <summary>
        /// With bAsynchronous true, the object is created through DispatcherHelper on the shared
        /// _dispatcher, so its Dispatcher and every call routed through it belong to that thread.
        /// Otherwise Activator creates it on the calling thread. The shared dispatcher is created
        /// once and reused by later asynchronous handlers.
        /// </summary>
        internal static T CreateHandler<T>(bool bAsynchronous) where T : DirectShowBuilder
        {
            T player = default(T);
            if (bAsynchronous)
            {
                if (_dispatcher == null)
                {
                    _dispatcher = DispatcherHelper.CreateDispatcher("NVPreviewDispather");
                }

                player = DispatcherHelper.CreateDispatcherObject<T>(_dispatcher);
            }
            else
            {
                player = Activator.CreateInstance<T>();
            }

            

            return player;
        }

        #region IDisposable Members

        /// <summary>
        /// Queues the real disposal on the owning dispatcher and returns at once without waiting.
        /// SuppressFinalize runs only when the queued work executes.
        /// </summary>
        public virtual void Dispose()
        {            
            Dispatcher.BeginInvoke(new Action(() =>
                {                    
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }));            
        }

        /// <summary>
        /// Repeat calls return early after the first full dispose. With disposing false nothing is
        /// freed and the flag stays unset.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // free other managed objects that implement
                // IDisposable only
                FreeResources();
                _disposed = true;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Runs on the dispatcher, posted there by WndProcHook. A completion event reports
        /// MediaEnded and then replays any queued seek asynchronously. An ErrorAbort whose first
        /// parameter equals the HRESULT checked below is reported as out of memory without undo.
        /// All other codes are ignored.
        /// </summary>
        protected virtual void OnMediaEvent(EventCode code, int param1, int param2)
        {
            switch (code)
            {
                case EventCode.Complete:
                    
                    NotifyMediaEnded();

                    SeekLastPending(true);

                    break;
                case EventCode.ErrorAbort:

                    if (param1 == -2147024882)
                    {
                        NotifyOutOfMemory(false);
                    }

                    break;

                case EventCode.UserAbort:
                case EventCode.Paused:

                    break;
            }
        }

        /// <summary>
        /// Installed on the hidden window by InitHwnd. It checks both the message id and this
        /// graph's instance id, then drains every queued graph event with a zero timeout.
        /// </summary>
        private IntPtr WndProcHook(IntPtr hwnd, int msg, IntPtr wParam,
                    IntPtr lParam, ref bool handled)
        {
            try
            {
                if (msg == WM_GRAPH_NOTIFY && lParam == (IntPtr)GraphInstanceId &&
                    _graph != null)
                {
                    IntPtr param1, param2;
                    EventCode code = EventCode.Complete;                    

                    IMediaEvent eventImpl = _graph as IMediaEvent;
                    while (eventImpl.GetEvent(out code, out param1, out param2, 0) ==
                           (int)DsResults.S_Ok)
                    {
                        // Code and parameters are copied into locals before FreeEventParams,
                        // because the posted lambda runs later, after the parameters are freed.
                        // The 64-bit copies are cast down to int when handed to OnMediaEvent.
                        EventCode codex = code;
                        long param1x = param1.ToInt64();
                        long param2x = param2.ToInt64();

                        Dispatcher.BeginInvoke(new Action(() =>
                            {
                                OnMediaEvent(codex, (int)param1x, (int)param2x);                                
                            }));
                        
                        eventImpl.FreeEventParams(code, param1, param2);
                    }
                }
                
            }
            catch
            {
            }
            // Any exception while draining is swallowed. The hook returns zero and leaves handled
            // untouched, so the window's other message processing still runs.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Does nothing when there is no graph, so call it after the graph is built. The hidden
        /// window must exist before SetNotifyWindow, and the duration is read last from the
        /// finished graph.
        /// </summary>
        public virtual void SetupFilterGraph()
        {
            if (_graph == null)
            {
                return;
            }

            InitHwnd();

            (_graph as IMediaEventEx).SetNotifyWindow(_hwnd.Handle, WM_GRAPH_NOTIFY,
                                     (IntPtr)GraphInstanceId);

            SetMediaSeekingInterface(_graph as IMediaSeeking);
        }

        /// <summary>
        /// Creates the hidden window lazily and attaches WndProcHook only when a new handle is
        /// created, so repeat calls do not add the hook twice. ConnectVMR9CusAllc also calls it,
        /// because its allocator needs the handle.
        /// </summary>
        private void InitHwnd()
        {
            if (_hwnd == null)
            {
                _hwnd = new HiddenWindow();
            }

            if (_hwnd.Handle == IntPtr.Zero)
            {
                lock (_hwnd)
                {
                    _hwnd.CreateHandle(new System.Windows.Forms.CreateParams());
                }

                _hwnd.AddHook(WndProcHook);
            }
        }

        /// <summary>
        /// Switches the graph to media time (100 ns units) before reading the duration, so
        /// Duration, Position and seek targets all use one unit. A null interface resets the
        /// duration to 0.
        /// </summary>
        protected void SetMediaSeekingInterface(IMediaSeeking mediaSeeking)
        {
            if (mediaSeeking == null)
            {
                _presentHelper.Duration = 0;

                return;
            }

            Guid timeFormat;
            timeFormat = TimeFormat.MediaTime;
            mediaSeeking.SetTimeFormat(timeFormat);

            long lDuration;
            mediaSeeking.GetDuration(out lDuration);

            _presentHelper.Duration = lDuration;
        }

        /// <summary>
        /// Frees any previous allocator first, so at most one allocator is subscribed at a time. A
        /// null argument leaves none registered.
        /// </summary>
        protected virtual void RegisterCustomAllocator(VMR9CustomAllocator allocator)
        {
            //free currently used allocator first.
            FreeCustomAllocator();

            if (allocator == null)
            {
                return;
            }

            _customAllocator = allocator;
            _customAllocator.OnPresentImage += InvokePresentImage;
        }

        /// <summary>
        /// Common path for every presented frame, from the VMR9 allocator and from both grabber
        /// callbacks. It stamps the frame with a position, raises ImageUpdated, and then lets a
        /// queued seek run now that a frame has arrived.
        /// </summary>
        protected virtual void InvokePresentImage(object sender, PresentImageArgs args)
        {
            args.Position = GetPosition(args.Pts);
            
            NotifyImageUpdated(args);
            
            SeekLastPending(true);
        }

        /// <summary>
        /// The base version ignores pts and returns the graph's current Position; an override can
        /// map the presentation time instead.
        /// </summary>
        protected virtual long GetPosition(long pts)
        {            
            return Position;
        }

        /// <summary>
        /// Unsubscribes from the allocator, disposes it and clears the field; does nothing when no
        /// allocator is registered.
        /// </summary>
        protected virtual void FreeCustomAllocator()
        {
            if (_customAllocator == null)
            {
                return;
            }

            _customAllocator.OnPresentImage -= InvokePresentImage;
            _customAllocator.Dispose();
            _customAllocator = null;
        }

        /// <summary>
        /// Releases the source filter, both pins and the graph, setting each field to null so a
        /// second call does nothing. MediaClosed is raised only when a graph was actually released.
        /// </summary>
        protected void ResetLocalGraphResources()
        {
            if (_sourceFilter != null)
            {
                Marshal.ReleaseComObject(_sourceFilter);
                _sourceFilter = null;
            }

            if (_neeVideoPin != null)
            {
                Marshal.ReleaseComObject(_neeVideoPin);
                _neeVideoPin = null;
            }

            if (_neeAudioPin != null)
            {
                Marshal.ReleaseComObject(_neeAudioPin);
                _neeAudioPin = null;
            }

            if (_graph != null)
            {
                Marshal.ReleaseComObject(_graph);
                _graph = null;

                NotifyMediaClosed();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// MethodImplOptions.Synchronized holds a lock on this instance for the whole call. Steps
        /// in order: drop queued seeks, stop the graph and report Stopped, detach the notify
        /// window, release the COM objects, then free the bitmap, the allocator and the hidden
        /// window. A second call finds everything null and only repeats the stop and the Stopped
        /// notification.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected virtual void FreeResources()
        {            
            ClearPendingSeeks();

            StopInternal();

            NotifyStateChanged(PlaybackState.Stopped);

            if (_graph != null)
            {
                (_graph as IMediaEventEx).SetNotifyWindow(IntPtr.Zero, WM_GRAPH_NOTIFY,
                                     (IntPtr)GraphInstanceId);
            }

            ResetLocalGraphResources();

            _presentHelper.CloseBitmap();            

            FreeCustomAllocator();            

            if (_hwnd != null)
            {
                _hwnd.RemoveHook(WndProcHook);
                _hwnd.DestroyHandle();
                _hwnd = null;
            }
        }

        /// <summary>
        /// Assigning Balance and Volume to themselves reads each value from the graph and writes it
        /// back before running. Any queued seek is applied synchronously, so the graph starts from
        /// that position; then Run is issued and Running is reported. Any exception is swallowed.
        /// </summary>
        public virtual void Play()
        {
            DispatcherExtension.TryInvoke(Dispatcher,
                new Action(() =>
                    {                            
                        try
                        {
                            if (_graph != null)
                            {
                                Balance = Balance;
                                Volume = Volume;
                            }

                            if (_graph != null)
                            {
                                SeekLastPending(false);

                                (_graph as IMediaControl).Run();   
                                
                                NotifyStateChanged(PlaybackState.Running);
                            }   
                        }
                        catch
                        {
                        }
                    }));
        }

        /// <summary>
        /// StopInternal waits until the graph reports stopped before Stopped is raised; exceptions
        /// are swallowed.
        /// </summary>
        public virtual void Stop()
        {
            DispatcherExtension.TryInvoke(Dispatcher,
                new Action(() =>
                {                    
                    try
                    {
                        StopInternal();                        

                        NotifyStateChanged(PlaybackState.Stopped);
                    }
                    catch
                    {
                    }
                }));
        }

        //set current play back time ( in 100ns)
        public virtual void SeekAsync(long position, bool isOptimize)
        {
            // The work is always posted, so the seek happens later on the dispatcher. With
            // isOptimize the request goes through SetPositionAsync and may be queued; otherwise it
            // seeks immediately. A stop value of -1 with NoPositioning leaves the stop position
            // unchanged.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (isOptimize)
                    {                        
                        SetPositionAsync(new SeekItem(position,
                                       AMSeekingSeekingFlags.AbsolutePositioning,
                                       -1,
                                       AMSeekingSeekingFlags.NoPositioning));
                    }
                    else
                    {                        
                        SetPosition(new SeekItem(position,
                                       AMSeekingSeekingFlags.AbsolutePositioning,
                                       -1,
                                       AMSeekingSeekingFlags.NoPositioning));
                    }
                }));
        }

        public virtual void SeekCurrentAsync(bool isOptimize)
        {
            // A relative seek of 0 re-seeks to the current position. In the optimized path,
            // SetPositionAsync drops this request when another seek is already queued.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (isOptimize)
                    {                        
                        SetPositionAsync(new SeekItem(0,
                                       AMSeekingSeekingFlags.RelativePositioning,
                                       -1,
                                       AMSeekingSeekingFlags.NoPositioning));
                    }
                    else
                    {                        
                        SetPosition(new SeekItem(0,
                                       AMSeekingSeekingFlags.RelativePositioning,
                                       -1,
                                       AMSeekingSeekingFlags.NoPositioning));
                    }
                }));
        }

        /// <summary>
        /// Coalesces bursts of seeks. While a seek is pending and the last one was at most 10000 ms
        /// ago, a new absolute seek is pushed instead of issued, and a relative seek is dropped if
        /// anything is already queued. Example: seeks to 10 s, 11 s and 12 s in quick succession
        /// issue 10 s now and queue the other two; when the 10 s frame arrives only 12 s is
        /// replayed.
        /// </summary>
        protected virtual void SetPositionAsync(SeekItem item)
        {
            VerifyAccess();

            if (_pendingSeeking && (Environment.TickCount - _lastPendingTickCount) <= 10000)
            {
                //there could be lots of seeking occur in a very short time which cause the image presentation is too slow,
                //so we only store last seek operation.
                if (_pendingSeeks.Count > 0 && item.CurrentFlags == AMSeekingSeekingFlags.RelativePositioning)
                {
                    return;
                }

                _pendingSeeks.Push(item);
                _lastPendingTickCount = Environment.TickCount;
            }
            else
            {
                SetPosition(item);
            }
        }

        /// <summary>
        /// Issues the seek at once and empties the queue, since this seek replaces anything waiting
        /// there.
        /// </summary>
        protected virtual void SetPosition(SeekItem item)
        {
            VerifyAccess();

            ClearPendingSeeks();

            //adjust parameter
            if (_graph != null)
            {
                // Clamps the target into the stream. A negative target becomes 0, and a target at
                // or past the end moves back one frame, or four seconds when the frame duration is
                // unknown. Example: with duration 100,000,000 and frame duration 400,000, a seek
                // to 120,000,000 becomes 99,600,000; with no frame duration it becomes 60,000,000.
                long currentPosition = item.Current;
                if( currentPosition < 0 )
                {
                    currentPosition = 0;
                }

                if (_presentHelper.Duration > 0 && currentPosition >= _presentHelper.Duration)
                {
                    currentPosition = _presentHelper.Duration - (_presentHelper.FrameDuration <= 0 ? DSHOW_ONE_SECOND_UNIT * 4 : _presentHelper.FrameDuration);
                }

                int hr = (_graph as IMediaSeeking).SetPositions((DsLong)currentPosition,
                                item.CurrentFlags,
                                (DsLong)item.Stop,
                                item.StopFlags);

                // Only a successful seek is marked pending; the next frame or completion event
                // clears the mark through SeekLastPending.
                if (hr == DsError.S_OK)
                {
                    _pendingSeeking = true;

                    _lastPendingTickCount = Environment.TickCount;
                }
            }
        }

        /// <summary>
        /// Stops the graph and polls GetState, 2 ms each call, until it reports Stopped or GetState
        /// fails. If Stop itself fails, the wait is skipped. Exceptions are swallowed so teardown
        /// can continue.
        /// </summary>
        protected virtual void StopInternal()
        {
            try
            {
                if (_graph != null)
                {
                    FilterState state;
                    (_graph as IMediaControl).GetState(2, out state);
                    if (state != FilterState.Stopped)
                    {
                        if ((_graph as IMediaControl).Stop() < 0)
                        {
                            return;
                        }
                    }

                    while (state != FilterState.Stopped)
                    {
                        if ((_graph as IMediaControl).GetState(2, out state) < 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Posts FreeResources without marking the object disposed, so a later SetupFilterGraph can
        /// create a new hidden window through InitHwnd.
        /// </summary>
        public virtual void Close()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {                    
                    FreeResources();
                }));            
        }

        /// <summary>
        /// Paused is reported only when a graph exists and Pause did not throw; Pause's return code
        /// is not checked.
        /// </summary>
        public virtual void Pause()
        {
            DispatcherExtension.TryInvoke(Dispatcher,
                new Action(() =>
                    {                       
                        try
                        {
                            if (_graph != null)
                            {
                                (_graph as IMediaControl).Pause();

                                NotifyStateChanged(PlaybackState.Paused);
                            }
                        }
                        catch
                        {
                        }
                    }));
        }

        protected virtual void ClearPendingSeeks()
        {
            _pendingSeeking = false;
            _pendingSeeks.Clear();
        }

        /// <summary>
        /// Replays only the most recent queued seek and discards the rest. An empty queue clears
        /// the pending flag at once, so the next SetPositionAsync seeks directly. With async true
        /// the replay is posted and checks the graph and the flag again when it runs. The flag is
        /// cleared before SetPosition, which sets it again if the replayed seek succeeds.
        /// </summary>
        protected virtual void SeekLastPending(bool async)
        {
            if (_graph == null)
            {
                return;
            }
            else
            {
                if (_pendingSeeks.Count <= 0)
                {
                    _pendingSeeking = false;
                }
            }

            if (!_pendingSeeking)
            {
                return;
            }

            if (async)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                     {
                         if (_graph == null)
                         {
                             return;
                         }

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
            else
            {                
                if (_pendingSeeking)
                {
                    _pendingSeeking = false;

                    if (_pendingSeeks.Count > 0)
                    {
                        SetPosition(_pendingSeeks.Pop());

                        _pendingSeeks.Clear();
                    }
                }
            }
        }

        #endregion


        //this function create edtinging engine filter, which directly outputs the
        /// <summary>
        /// CreateEditingEngineFilter
        /// </summary>
        /// <param name="timeline"></param>
        /// <returns></returns>
        protected IBaseFilter CreateEditingEngineFilter(NeTimeline timeline)
        {
            // Builds the editing-engine source for a timeline. It creates the graph if needed,
            // configures and loads the source filter, adds it to the graph, and keeps its first
            // two output pins. On any failure the source and pins are released and the exception
            // rethrown, while a graph created here stays in _graph.
            try
            {
                if (timeline == null)
                {
                    throw new ArgumentNullException();
                }

                int hr = 0;
                if (_graph == null)
                {                    
                    _graph = new FilterGraph() as IGraphBuilder;                    
                }

                //create source filter            
                _sourceFilter = new NeEditingEngineFilterClass() as IBaseFilter;

                #region Set Setting


                // --------------------------- NEE Config ----------------------------------------- /

                bool is1080p24PPreview = false;
                // Only group 0 is checked. A video group whose output width is 1920 gets
                // motion-adaptive deinterlacing and ten-tap bicubic resizing; anything else gets
                // interpolation and keeps its resize method.
                if (timeline.GetGroup(0).Type == TLGroupType.Video && timeline.GetGroup(0).OutputFormat.VideoFormat.Width == 1920)
                {
                    is1080p24PPreview = true;
                }
                
                INeEditingEngineSetting eeSetting = _sourceFilter as INeEditingEngineSetting;

                if (eeSetting != null)
                {
                    if (is1080p24PPreview)
                    {
                        eeSetting.DeinterlaceMethod = NES_DeinterlaceMethod.NES_DMethod_MotionAdaptive;
                        eeSetting.ResizeMethod = NES_ResizeMethod.NES_ResizeMethod_BicublicTenTap;
                    }
                    else
                    {
                        eeSetting.DeinterlaceMethod = NES_DeinterlaceMethod.NES_DMethod_Interpolate;
                    }
                }

                #endregion Set Setting

                NeEditingEngineFilter eeFlt = _sourceFilter as NeEditingEngineFilter;                                

                // Memory thresholds are adjusted before LoadTimeline. A COMException there is
                // handled inside AdjustMemoryThresholdByTimeLine, and any other exception falls to
                // the catch below.
                AdjustMemoryThresholdByTimeLine(timeline);

                eeFlt.LoadTimeline(timeline);

                hr = _graph.AddFilter(_sourceFilter, NEMEDIASOURCEFILTERNAME);

                DsError.ThrowExceptionForHR(hr);               

                // Output pins are taken by index, 0 as video and 1 as audio. A pin that does not
                // implement the requested interface gives null.
                _neeVideoPin = DsFindPin.ByDirection(_sourceFilter, PinDirection.Output, 0) as INeEditingEngineVideoPin;

                _neeAudioPin = DsFindPin.ByDirection(_sourceFilter, PinDirection.Output, 1) as INeEditingEnginePin;

                // Quality mode and processing technology come from application configuration.
                // Failures in this block are ignored, so the filter is still returned.
                try
                {
                    if (AppSolution.Configuration.Preview.IsAutoQualityMode)
                    {
                        _neeVideoPin.AutoQualityMode = NAQ_MODE.NAQ_MODE_AUTO_MODE;
                    }
                    else
                    {
                        _neeVideoPin.AutoQualityMode = NAQ_MODE.NAQ_MODE_MANUAL_MODE;
                    }

                    INeEditingEngineTechnology videoTechControl = _neeVideoPin as INeEditingEngineTechnology;

                    if (videoTechControl != null)
                    {
                        if (AppSolution.Configuration.Projects.IsFXHardwareAccelerateEnable)
                        {
                            videoTechControl.Technology = NES_Technology.NES_Technology_GPU;
                        }
                        else
                        {
                            videoTechControl.Technology = NES_Technology.NES_Technology_CPU;
                        }
                    }
                }
                catch
                {
                }

                return _sourceFilter;
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);

                if (_sourceFilter != null)
                {
                    Marshal.ReleaseComObject(_sourceFilter);
                    _sourceFilter = null;
                }
                if (_neeVideoPin != null)
                {
                    Marshal.ReleaseComObject(_neeVideoPin);
                    _neeVideoPin = null;
                }
                if (_neeAudioPin != null)
                {
                    Marshal.ReleaseComObject(_neeAudioPin);
                    _neeAudioPin = null;
                }
                throw e;
            }

        }


        //Create NeFileSource filter which directly playback media file (used in ProjectMediaPlayer and ExistingMediaPlayer)
        /// <summary>
        /// CreateNeFileSource
        /// </summary>
        /// <param name="isVideo">player is for video?</param>
        /// <param name="speedRatio">if isVideo= true,speedratio is valid</param>
        /// <param name="outSize">if is valid if is the video file which need to append resolution arjust</param>
        /// <param name="mediaSetDuration">if not is video, mediaSetDuartion is valid</param>
        /// <param name="audioIndex">the stream index of audio render you want to playback</param>
        /// <returns > IBaseFilter</returns >
        protected IBaseFilter CreateNeFileSrcXFilter(string file, bool isVideo, double speedRatio, Size outSize, long mediaSetDuration, int audioIndex, bool isInterlacedVideo)
        {
            // Creates a file source and adds it to the graph, creating the graph if needed, before
            // configuring it through optional interfaces; each step is skipped when the interface
            // is missing. For video it enables video processing and sets the playing rate. For
            // audio it sets a custom duration when mediaSetDuration is positive.
            try
            {
                if (string.IsNullOrEmpty(file))
                {
                    throw new ArgumentNullException();
                }

                int hr = 0;
                if (_graph == null)
                {                    
                    _graph = new FilterGraph() as IGraphBuilder;
                }

                IBaseFilter srcFlt = new NeFileSrcFilterXClass() as IBaseFilter;

                hr = _graph.AddFilter(srcFlt, NEMEDIASOURCEFILTERNAME);
                DsError.ThrowExceptionForHR(hr);

                if (isVideo)
                {
                    INeVideoFileSrcResizeCtrl resizecontrol = srcFlt as INeVideoFileSrcResizeCtrl;
                    
                    if (resizecontrol != null)
                    {
                        resizecontrol.EnableVideoProc = true;
                    }

                    INeVideoFileSrcRateCtrl ratecontrol = srcFlt as INeVideoFileSrcRateCtrl;

                    if (ratecontrol != null)
                    {
                        ratecontrol.PlayingRate = speedRatio;
                    }
                }
                else //it is an audio file
                {
                    INeCustomDuration nCDur = srcFlt as INeCustomDuration;

                    if (nCDur != null && mediaSetDuration > 0)
                    {
                        nCDur.CustomDuration = mediaSetDuration;
                    }
                }

                INeVideoFileSrcMemoryCtrl NErieCtl = srcFlt as INeVideoFileSrcMemoryCtrl;

                if (NErieCtl != null)
                {
                    NErieCtl.PutMemoryCtrlParam(_MemCtlMode.MemCtlAlgoMode_Disable, 2000);
                }
                

                // Load receives the file, the requested audio stream index and 0, and runs last,
                // after all configuration. Any failure is traced and rethrown, and the filter
                // stays in the graph.
                INeFileSourceFilter neFileSrcFlt = srcFlt as INeFileSourceFilter;

                neFileSrcFlt.Load(file, audioIndex, 0);

                return srcFlt;
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                throw ex;
            }
        }

        //Connect ProjectPreview Pipeline VideoProc Filter
        protected IBaseFilter ConnectVideoProcFilter(IBaseFilter source)
        {
            // Inserts a video-processing filter after the source's video output and returns it, so
            // the caller can chain the next filter. Returns null when the source is null or has no
            // video output. Before connecting, the filter is configured for progressive RGB32 at
            // 1280x720 with par_w 16 and par_h 9.
            try
            {
                if (source == null)
                {
                    return null;
                }

                int hr = 0;

                IPin videoPin = DsFindPin.ByMediaType(source, PinDirection.Output, MediaType.Video);

                if (videoPin != null)
                {
                    IBaseFilter neColorCvtFlt = new NeVideoProcFilter() as IBaseFilter;

                    hr = _graph.AddFilter(neColorCvtFlt, NECOLORCONVERTFILTERNAME);
                    DsError.ThrowExceptionForHR(hr);

                    INeVideoProc videoProcFilter = neColorCvtFlt as INeVideoProc;

                    INeVideoProc_Config videoProcConfig = new INeVideoProc_Config();
                    videoProcConfig.colorspace = INeVideoProc_Colorspace.INeVideoProc_Colorspace_RGB32;
                    videoProcConfig.framestructure = INeVideoProc_FrameStructure.INeVideoProc_FrameStructure_Progressive;
                    videoProcConfig.deinterlacemethod = INeVideoProc_DeinterlaceMethod.INeVideoProc_DeinterlaceMethod_MotionAdaptive;
                    videoProcConfig.height = 720;
                    videoProcConfig.width = 1280;
                    videoProcConfig.par_h = 9;
                    videoProcConfig.par_w = 16;

                    hr = videoProcFilter.SetConfig(ref videoProcConfig);
                    DsError.ThrowExceptionForHR(hr);
                    
                    IPin inPin = DsFindPin.ByDirection(neColorCvtFlt, PinDirection.Input, 0);
                    hr = (_graph as IGraphBuilder).Connect(videoPin, inPin);
                    DsError.ThrowExceptionForHR(hr);

                    AMMediaType mt = new AMMediaType();
                    if (videoPin.ConnectionMediaType(mt) == (int)DsResults.S_Ok)
                    {
                        try
                        {
                            // The upstream format is read as VideoInfoHeader2 to get the aspect
                            // ratio and, when positive, the frame duration that SetPosition uses
                            // for its end clamp. A parse failure is only traced, and the media
                            // type is freed either way.
                            VideoInfoHeader2 video = (VideoInfoHeader2)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader2));
                            _presentHelper.AspectRatio = new Size(video.dwPictAspectRatioX, video.dwPictAspectRatioY);
                            if (video.AvgTimePerFrame > 0)
                            {
                                _presentHelper.FrameDuration = video.AvgTimePerFrame;
                            }
                        }
                        catch (Exception ex)
                        {
                            NVTrace.ExceptionOutput(ex);
                        }

                        DsUtils.FreeAMMediaType(mt);
                    }

                    // Only the pins are released here. The new filter is returned to the caller,
                    // and the graph keeps its own reference to it.
                    Marshal.ReleaseComObject(videoPin);
                    Marshal.ReleaseComObject(inPin);

                    return neColorCvtFlt;
                }

                return null;
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                throw ex;
            }
        }


        //Connect ExistingFileMediaPlayer Pipeline ColorConvertFilter
        protected IBaseFilter ConnectColorCvrtFilter(IBaseFilter source)
        {
            // Same steps as ConnectVideoProcFilter, but the inserted color-conversion filter gets
            // no configuration. Aspect ratio and frame duration again come from the upstream
            // connection.
            try
            {
                if (source == null)
                {
                    return null;
                }

                int hr = 0;

                IPin videoPin = DsFindPin.ByMediaType(source, PinDirection.Output, MediaType.Video);

                if (videoPin != null)
                {
                    IBaseFilter neColorCvtFlt = new NeColorConvertFilter() as IBaseFilter;

                    hr = _graph.AddFilter(neColorCvtFlt, NECOLORCONVERTFILTERNAME);
                    DsError.ThrowExceptionForHR(hr);


                    IPin inPin = DsFindPin.ByDirection(neColorCvtFlt, PinDirection.Input, 0);
                    hr = (_graph as IGraphBuilder).Connect(videoPin, inPin);
                    DsError.ThrowExceptionForHR(hr);

                    AMMediaType mt = new AMMediaType();
                    if (videoPin.ConnectionMediaType(mt) == (int)DsResults.S_Ok)
                    {
                        try
                        {
                            VideoInfoHeader2 video = (VideoInfoHeader2)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader2));
                            _presentHelper.AspectRatio = new Size(video.dwPictAspectRatioX, video.dwPictAspectRatioY);
                            if (video.AvgTimePerFrame > 0)
                            {
                                _presentHelper.FrameDuration = video.AvgTimePerFrame;
                            }
                        }
                        catch (Exception ex)
                        {
                            NVTrace.ExceptionOutput(ex);
                        }

                        DsUtils.FreeAMMediaType(mt);
                    }

                    Marshal.ReleaseComObject(videoPin);
                    Marshal.ReleaseComObject(inPin);

                    return neColorCvtFlt;
                }

                return null;

            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                throw ex;
            }
        }


        /// <summary>
        /// De-interlace Filter
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>        
        protected IBaseFilter ConnectDeInterlaceFilter(IBaseFilter source)
        {
            // Inserts a deinterlacer, enabled and set to interpolation. Unlike most Connect
            // helpers it does not rethrow: any failure is traced and null returned, which the
            // caller cannot tell apart from a source without video output. A filter added before
            // the failure stays in the graph.
            try
            {
                if (source == null)
                {
                    return null;
                }

                int hr = 0;

                IPin videoPin = DsFindPin.ByMediaType(source, PinDirection.Output, MediaType.Video);

                if (videoPin != null)
                {
                    IBaseFilter neDeinterlaceFlt = new NeDeinterlaceFilter() as IBaseFilter;

                    hr = _graph.AddFilter(neDeinterlaceFlt, NEDEINTERLACEFILTER);
                    DsError.ThrowExceptionForHR(hr);

                    INeDeinterlace neDCtrl = neDeinterlaceFlt as INeDeinterlace;
                    hr = neDCtrl.SetEnabled(true);
                    DsError.ThrowExceptionForHR(hr);

                    hr = neDCtrl.SetMethod(NeDeinterlaceMethod.NeDeinterlaceMethod_Interpolate);
                    DsError.ThrowExceptionForHR(hr);


                    IPin inPin = DsFindPin.ByDirection(neDeinterlaceFlt, PinDirection.Input, 0);
                    hr = (_graph as IGraphBuilder).Connect(videoPin, inPin);
                    DsError.ThrowExceptionForHR(hr);


                    Marshal.ReleaseComObject(videoPin);
                    Marshal.ReleaseComObject(inPin);

                    return neDeinterlaceFlt;
                }

                return null;
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                return null;
            }
        }


        //Connect ProjectPreview Pipeline Resize Filter
        /// <summary>
        /// Resize Filter
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        protected IBaseFilter ConnectResizeFilter(IBaseFilter source, Size outSize, Size aspectRatio)
        {
            // Inserts a resizer. The target is set only when both outSize and aspectRatio are
            // non-empty, using simple bilinear scaling with letterboxing, for example 1280x720 at
            // 16:9. As in ConnectDeInterlaceFilter, a failure is traced and null returned.
            try
            {
                if (source == null)
                {
                    return null;
                }

                int hr = 0;

                IPin videoPin = DsFindPin.ByMediaType(source, PinDirection.Output, MediaType.Video);

                if (videoPin != null)
                {
                    IBaseFilter neResizeFlt = new NeResizeFilter() as IBaseFilter;

                    hr = _graph.AddFilter(neResizeFlt, NERESIZEFILTERNAME);
                    DsError.ThrowExceptionForHR(hr);

                    if (outSize != Size.Empty && aspectRatio != Size.Empty)
                    {
                        INeResize neResize = neResizeFlt as INeResize;
                        hr = neResize.SetTarget((int)outSize.Width, (int)outSize.Height, (int)aspectRatio.Width, (int)aspectRatio.Height,
                                                NeResizeMethod.NeResizeMethod_SimpleBilinear, NeFramePlacement.NeFramePlacement_Letterbox);

                        DsError.ThrowExceptionForHR(hr);
                    }
                 
                    IPin inPin = DsFindPin.ByDirection(neResizeFlt, PinDirection.Input, 0);
                    hr = (_graph as IGraphBuilder).Connect(videoPin, inPin);
                    DsError.ThrowExceptionForHR(hr);

                    Marshal.ReleaseComObject(videoPin);
                    Marshal.ReleaseComObject(inPin);

                    return neResizeFlt;
                }

                return null;
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                return null;
            }
        }


        //Connect ExistingFileMediaPlayer Pipeline SampleGrabber Filter
        protected IBaseFilter ConnectGrabberFilter(IBaseFilter source)
        {
            // Inserts a sample grabber whose media type is set before connecting, so the
            // connection must negotiate RGB32 video. The connected format is read as
            // VideoInfoHeader to record the resolution. The grabber then neither buffers samples
            // nor stops after one, and SetCallback with 1 selects BufferCB, which feeds frames to
            // _presentHelper.
            try
            {
                if (source == null)
                {
                    return null;
                }

                int hr = 0;

                IPin videoPin = DsFindPin.ByMediaType(source, PinDirection.Output, MediaType.Video);

                if (videoPin != null)
                {
                    IBaseFilter grabberFlt = new SampleGrabber() as IBaseFilter;

                    hr = _graph.AddFilter(grabberFlt, GRABBERFILTERNAME);
                    DsError.ThrowExceptionForHR(hr);

                    IPin inPin = DsFindPin.ByDirection(grabberFlt, PinDirection.Input, 0);

                    AMMediaType connectingMT = new AMMediaType();
                    connectingMT.majorType = Video;
                    connectingMT.subType = RGB32;
                    
                    (grabberFlt as ISampleGrabber).SetMediaType(connectingMT);

                    hr = (_graph as IGraphBuilder).Connect(videoPin, inPin);
                    DsError.ThrowExceptionForHR(hr);

                    if ((grabberFlt as ISampleGrabber).GetConnectedMediaType(connectingMT) == (int)DsResults.S_Ok)
                    {
                        VideoInfoHeader header = (VideoInfoHeader)Marshal.PtrToStructure(connectingMT.formatPtr, typeof(VideoInfoHeader));
                        _presentHelper.Resolution = new Size(header.BmiHeader.Width, header.BmiHeader.Height);
                    }

                    DsUtils.FreeAMMediaType(connectingMT);

                    (grabberFlt as ISampleGrabber).SetBufferSamples(false);
                    (grabberFlt as ISampleGrabber).SetOneShot(false);
                    (grabberFlt as ISampleGrabber).SetCallback(this, 1);

                    Marshal.ReleaseComObject(videoPin);
                    Marshal.ReleaseComObject(inPin);

                    return grabberFlt;
                }

                return null;
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                throw ex;
            }
        }

        //connect source filter to NEVideo Render
        protected bool ConnectNeVideoRender(IBaseFilter source)
        {
            // Connects the video output to the NE video renderer and records aspect ratio,
            // resolution and frame duration from the connection. It then registers this object as
            // the renderer's grabber callback without color conversion, so frames arrive through
            // INeSampleGrabberCB.BufferCB. Returns false when there is no video output; failures
            // are traced and rethrown.
            try
            {
                if (source == null)
                {
                    return false;
                }

                int hr = 0;

                IPin videoPin = DsFindPin.ByMediaType(source, PinDirection.Output, MediaType.Video);

                if (videoPin != null)
                {                    
                    IBaseFilter neVCanvasFlt = new NeVideoRenderClass() as IBaseFilter;

                    hr = _graph.AddFilter(neVCanvasFlt, VIDEORENDERNAME);
                    DsError.ThrowExceptionForHR(hr);

                    IPin inPin = DsFindPin.ByDirection(neVCanvasFlt, PinDirection.Input, 0);
                    hr = (_graph as IGraphBuilder).Connect(videoPin, inPin);
                    DsError.ThrowExceptionForHR(hr);

                    //try to get video aspectratio/resolution
                    AMMediaType connectingMT = new AMMediaType();
                    
                    if (videoPin.ConnectionMediaType(connectingMT) == (int)DsResults.S_Ok)
                    {
                        try
                        {
                            // Resolution comes from the bitmap header and aspect ratio from the
                            // picture aspect fields. A parse failure is traced and the method
                            // still returns true.
                            VideoInfoHeader2 video = (VideoInfoHeader2)Marshal.PtrToStructure(connectingMT.formatPtr, typeof(VideoInfoHeader2));
                            _presentHelper.AspectRatio = new Size(video.dwPictAspectRatioX, video.dwPictAspectRatioY);
                            _presentHelper.Resolution = new Size(video.bmiHeader.Width, video.bmiHeader.Height);
                            if (video.AvgTimePerFrame > 0)
                            {
                                _presentHelper.FrameDuration = video.AvgTimePerFrame;
                            }

                            
                            
                        }
                        catch (Exception ex)
                        {
                            NVTrace.ExceptionOutput(ex);
                        }

                        DsUtils.FreeAMMediaType(connectingMT);
                    }

                    INeVideoRender _neVRender = neVCanvasFlt as INeVideoRender;
                    
                    if(neVCanvasFlt != null)
                    {
                        _neVRender.SetGrabberCallback(this, EGrabberMode.EGM_NO_COLORCONVERT);
                    }

                    Marshal.ReleaseComObject(videoPin);
                    Marshal.ReleaseComObject(inPin);
                    // The graph holds its own reference to the renderer after AddFilter, so the
                    // local reference can be released.
                    Marshal.ReleaseComObject(neVCanvasFlt);

                    return true;
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);                
                throw ex;
            }

            return false;
        }

        //connect source filter to null renderer
        protected bool ConnectNullRenderer(IBaseFilter source)
        {
            // Ends the video output in a null renderer registered under the video renderer name;
            // no format information is recorded. Returns false when there is no video output.
            try
            {
                if (source == null)
                {
                    return false;
                }

                int hr = 0;

                IPin videoPin = DsFindPin.ByMediaType(source, PinDirection.Output, MediaType.Video);

                if (videoPin != null)
                {
                    IBaseFilter vrendererFlt = new NullRenderer() as IBaseFilter;

                    hr = _graph.AddFilter(vrendererFlt, VIDEORENDERNAME);
                    DsError.ThrowExceptionForHR(hr);
                  
                    IPin inPin = DsFindPin.ByDirection(vrendererFlt, PinDirection.Input, 0);
                    hr = (_graph as IGraphBuilder).Connect(videoPin, inPin);
                    DsError.ThrowExceptionForHR(hr);
                    
                    Marshal.ReleaseComObject(videoPin);
                    Marshal.ReleaseComObject(inPin); 
                    Marshal.ReleaseComObject(vrendererFlt);

                    return true;
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                throw ex;
            }

            return false;
        }
    
        /// <summary>
        /// Connect to NEE Audio Renderer.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        protected bool ConnectAudioRenderer(IBaseFilter source)
        {
            // Audio is optional: any failure, including a failed connect, makes this method return
            // false instead of throwing. When Connect fails, the renderer is removed from the
            // graph before the error is raised, so no unconnected audio renderer is left behind.
            try
            {
                if (source == null)
                {
                    return false;
                }

                int hr = 0;           

                IPin audioPin = DsFindPin.ByMediaType(source, PinDirection.Output, MediaType.Audio);

                if (audioPin != null)
                {
                    IBaseFilter aRendererFlt = new NeAudioRender() as IBaseFilter;

                    if (aRendererFlt == null)
                    {
                        aRendererFlt = new AudioRender() as IBaseFilter;
                    }

                    hr = _graph.AddFilter(aRendererFlt, AUDIORENDERNAME);
                    DsError.ThrowExceptionForHR(hr);

                    IPin inPin = DsFindPin.ByDirection(aRendererFlt, PinDirection.Input, 0);
                    hr = (_graph as IGraphBuilder).Connect(audioPin, inPin);
                    if (hr != (int)DsResults.S_Ok)
                    {
                        _graph.RemoveFilter(aRendererFlt);
                    }
                    DsError.ThrowExceptionForHR(hr);

                    Marshal.ReleaseComObject(audioPin);
                    Marshal.ReleaseComObject(inPin);
                    Marshal.ReleaseComObject(aRendererFlt);

                    return true;
                }
            }
            catch (Exception)
            {
                //try to bypass audio
                return false;
            }

            return false;
        }


        //connect source filter to VMR9CustomAllocator
        protected bool ConnectVMR9CusAllc(IBaseFilter source)
        {
            // Sets up a renderless VMR9 with one stream and a custom allocator that presents
            // frames through _presentHelper. Mode and stream count are set before the filter is
            // added and connected. The allocator is advised to the VMR, and the VMR to the
            // allocator, also before connecting. RegisterCustomAllocator then hooks OnPresentImage
            // to InvokePresentImage, which drives frame notification and queued seeks.
            try
            {
                if (source == null)
                {
                    return false;
                }

                int hr = 0;

                IPin videoPin = DsFindPin.ByMediaType(source, PinDirection.Output, MediaType.Video);

                if (videoPin != null)
                {
                    IBaseFilter vrendererFlt = new VideoMixingRenderer9() as IBaseFilter;

                    IVMRFilterConfig9 config9 = vrendererFlt as IVMRFilterConfig9;
                    if (config9 == null)
                        throw new Exception("Could not query filter configuration.");

                    hr = config9.SetRenderingMode(VMR9Mode.Renderless);
                    DsError.ThrowExceptionForHR(hr);

                    hr = config9.SetNumberOfStreams(1);
                    DsError.ThrowExceptionForHR(hr);

                    IVMRSurfaceAllocatorNotify9 surfaceNotify = vrendererFlt as IVMRSurfaceAllocatorNotify9;
                    if (surfaceNotify == null)
                        throw new Exception("Could not query the VMR surface allocator.");

                    // The allocator needs the hidden window handle, so the window is created here
                    // even if SetupFilterGraph has not run yet.
                    InitHwnd();
                    
                    VMR9CustomAllocator allctr = new VMR9CustomAllocator(_hwnd.Handle);
                    allctr.PresentHelper = _presentHelper;

                    hr = surfaceNotify.AdviseSurfaceAllocator(_userId, allctr);
                    DsError.ThrowExceptionForHR(hr);

                    hr = allctr.AdviseNotify(surfaceNotify);
                    DsError.ThrowExceptionForHR(hr);

                    RegisterCustomAllocator(allctr);

                    hr = _graph.AddFilter(vrendererFlt, VIDEORENDERNAME);
                    DsError.ThrowExceptionForHR(hr);

                    IPin inPin = DsFindPin.ByDirection(vrendererFlt, PinDirection.Input, 0);
                    hr = (_graph as IGraphBuilder).Connect(videoPin, inPin);
                    DsError.ThrowExceptionForHR(hr);

                    //try to get video aspectratio/resolution
                    AMMediaType connectingMT = new AMMediaType();
                    if (videoPin.ConnectionMediaType(connectingMT) == (int)DsResults.S_Ok)
                    {
                        try
                        {
                            VideoInfoHeader2 video = (VideoInfoHeader2)Marshal.PtrToStructure(connectingMT.formatPtr, typeof(VideoInfoHeader2));
                            
                            _presentHelper.Resolution = new Size(video.bmiHeader.Width, video.bmiHeader.Height);
                            _presentHelper.AspectRatio = new Size(video.dwPictAspectRatioX, video.dwPictAspectRatioY);
                            if (video.AvgTimePerFrame > 0)
                            {
                                _presentHelper.FrameDuration = video.AvgTimePerFrame;
                            }
                        }
                        catch (Exception ex)
                        {
                            NVTrace.ExceptionOutput(ex);
                        }

                        DsUtils.FreeAMMediaType(connectingMT);
                    }

                    Marshal.ReleaseComObject(videoPin);
                    Marshal.ReleaseComObject(inPin);
                    Marshal.ReleaseComObject(vrendererFlt);

                    return true;
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                throw ex;
            }

            return false;
        }

        #region snapshot callback

        //Don't use this callback for snapshot,
        //becaues when there is very large amount of snapshot callback, it will call this callback too.
        int ISampleGrabberCB.SampleCB(double sampleTime, IntPtr sample)
        {
            return 0;
        }

        //callback for snapshot
        int ISampleGrabberCB.BufferCB(double sampleTime, IntPtr buffer, int bufferLen)
        {
            // With callback mode 1 the grabber calls this method for each frame. The frame buffer
            // goes to UpdateBitmap, and presentation is posted to the dispatcher only when that
            // call returns true. sampleTime is in seconds and is converted to 100 ns units; for
            // example, 1.5 s becomes 15,000,000.
            if (_presentHelper.UpdateBitmap(buffer, bufferLen))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        InvokePresentImage(this, PresentImageArgs.Create((long)(sampleTime * DSHOW_ONE_SECOND_UNIT), -1));
                    }));                
            }

            return 0;
        }

        void INeSampleGrabberCB.BufferCB(long sampleTime, IntPtr pBuffer, int lBufferLen)
        {            
            // Here pBuffer is read as a pointer, and the address stored there is passed on as the
            // frame data. sampleTime is already in 100 ns units and is passed through unchanged.
            if (_presentHelper.UpdateBitmap(Marshal.ReadIntPtr(pBuffer), lBufferLen))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InvokePresentImage(this, PresentImageArgs.Create(sampleTime, -1));
                }));
            }
        }

        void INeSampleGrabberCB.SampleCB(long sampleTime, NEE.IMediaSample pSample)
        {
        }

        #endregion

        #region For playing videos in windows.

        //connect source filter to VMR9Hwnd
        protected bool ConnectVMRHwnd(IBaseFilter source, IntPtr hwnd)
        {
            // Sets up a windowless VMR9 that draws into the given window with letterboxing,
            // setting the clipping window before the filter joins the graph. The destination is
            // then sized from the window's rectangle, moved to start at 0,0: a window from
            // (100,50) to (740,410) yields a 640x360 destination. Aspect ratio and frame duration
            // come from the connection; returns false when there is no video output.
            try
            {
                if (source == null)
                {
                    return false;
                }

                int hr = 0;

                IPin videoPin = DsFindPin.ByMediaType(source, PinDirection.Output, MediaType.Video);

                if (videoPin != null)
                {
                    IBaseFilter vrendererFlt = new VideoMixingRenderer9() as IBaseFilter;
                    IVMRFilterConfig9 pVmrFilterConfig9 = vrendererFlt as IVMRFilterConfig9;
                    
                    pVmrFilterConfig9.SetRenderingMode(VMR9Mode.Windowless);
                    pVmrFilterConfig9.SetNumberOfStreams(1);

                    IVMRWindowlessControl9 windowlessControl9 = vrendererFlt as IVMRWindowlessControl9;
                    windowlessControl9.SetVideoClippingWindow(hwnd);

                    IVMRAspectRatioControl9 pVmrSpectRatioCtl9 = vrendererFlt as IVMRAspectRatioControl9;

                    if (pVmrSpectRatioCtl9 != null)
                    {
                        pVmrSpectRatioCtl9.SetAspectRatioMode(VMRAspectRatioMode.LetterBox);
                    }

                    hr = _graph.AddFilter(vrendererFlt, VIDEORENDERNAME);
                    DsError.ThrowExceptionForHR(hr);


                    // update window position
                    DsRect rect= new DsRect();
                    GetWindowRect(hwnd, rect);
                    UpdateHWndPosition(0, 0, rect.right - rect.left, rect.bottom - rect.top);

                    IPin inPin = DsFindPin.ByDirection(vrendererFlt, PinDirection.Input, 0);
                    hr = (_graph as IGraphBuilder).Connect(videoPin, inPin);
                    DsError.ThrowExceptionForHR(hr);

                    AMMediaType connectingMT = new AMMediaType();

                    if (videoPin.ConnectionMediaType(connectingMT) == (int)DsResults.S_Ok)
                    {
                        try
                        {
                            VideoInfoHeader2 video = (VideoInfoHeader2)Marshal.PtrToStructure(connectingMT.formatPtr, typeof(VideoInfoHeader2));
                            _presentHelper.AspectRatio = new Size(video.dwPictAspectRatioX, video.dwPictAspectRatioY);

                            if (video.AvgTimePerFrame > 0)
                            {
                                _presentHelper.FrameDuration = video.AvgTimePerFrame;
                            }
                        }
                        catch (Exception ex)
                        {
                            NVTrace.ExceptionOutput(ex);
                        }

                        DsUtils.FreeAMMediaType(connectingMT);
                    }

                    Marshal.ReleaseComObject(videoPin);
                    Marshal.ReleaseComObject(inPin);
                    Marshal.ReleaseComObject(vrendererFlt);

                    return true;
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                throw ex;
            }

            return false;
        }

        /// <summary>
        /// VerifyAccess makes this throw unless it is called on the owning dispatcher thread. The
        /// method finds the renderer by name and maps the whole native video onto the given
        /// rectangle; for example, (10, 20, 640, 360) becomes the rectangle from 10,20 to 650,380.
        /// </summary>
        public void UpdateHWndPosition(int left, int top, int width, int height)
        {
            if (_graph == null)
            {
                return;
            }

            VerifyAccess();

            IBaseFilter fltX=  null ;
            int hr= _graph.FindFilterByName( VIDEORENDERNAME,out fltX);

            if(hr == DsError.S_OK && fltX != null )
            {

                IVMRWindowlessControl9 windowlessControl9 = fltX as IVMRWindowlessControl9;
                int nativeWidth, nativeHeight, arWidth, arHeight;
                windowlessControl9.GetNativeVideoSize(out nativeWidth, out nativeHeight,
                                                      out arWidth, out arHeight);

                windowlessControl9.SetVideoPosition(new DsRect(0,0, nativeWidth, nativeHeight),
                    new DsRect(left, top, left+ width, top+ height));
            }
        }

        /// <summary>
        /// Forwards a repaint request for the given window and device context to the windowless
        /// renderer. It must run on the owning thread, and COM errors are traced rather than
        /// thrown.
        /// </summary>
        public virtual void RepaintVideo(IntPtr hwnd, IntPtr hdc)
        {
            if (_graph == null)
            {
                return;
            }

            VerifyAccess();

            IBaseFilter fltX  = null ;
            int hr = _graph.FindFilterByName(VIDEORENDERNAME, out fltX);

            if (hr == DsError.S_OK && fltX != null)
            {
                try
                {
                    IVMRWindowlessControl9 windowlessControl9 = fltX as IVMRWindowlessControl9;
                    windowlessControl9.RepaintVideo(hwnd, hdc);
                }
                catch (COMException ex)
                {
                    NVTrace.TraceOutput(ex.ToString());
                }          
            }
        }
        /// <summary>
        /// call this method to notify video renderer the screen resolution changed.
        /// </summary>
        public virtual void DisplayModeChanged()
        {
            if (_graph == null)
            {
                return;
            }

            VerifyAccess();

            // Uses the same name lookup as UpdateHWndPosition and does nothing when the renderer
            // is not found.
            IBaseFilter fltX = null;
            int hr = _graph.FindFilterByName(VIDEORENDERNAME, out fltX);

            if (hr == DsError.S_OK && fltX != null)
            {                
                IVMRWindowlessControl9 windowlessControl9 = fltX as IVMRWindowlessControl9;
                windowlessControl9.DisplayModeChanged();
            }
        }

        #endregion For playing videos in windows.

        #region Protected Events

        /// <summary>
        /// Each Notify method raises MediaEventHappened synchronously on the calling thread with
        /// the matching PlaybackEvent, so handlers run on whichever thread the notification was
        /// raised from.
        /// </summary>
        protected virtual void NotifyMediaEnded()
        {
            var eventHappened = MediaEventHappened;
            if (eventHappened != null)
            {
                eventHappened(this, new PlaybackEventArgs(PlaybackEvent.MediaEnded));
            }
        }

        protected virtual void NotifyMediaOpened()
        {
            var eventHappened = MediaEventHappened;
            if (eventHappened != null)
            {                
                // A width or height of zero or less, a width of 5000 or more, or a height of 3000
                // or more counts as unsupported, and the event then carries null instead of
                // _presentHelper. Example: 1920x1080 passes, while 5120x2880 fails on width.
                bool notSupported = (_presentHelper.Resolution.Width <= 0 ||
                                    _presentHelper.Resolution.Height <= 0 ||
                                    _presentHelper.Resolution.Width >= 5000 ||
                                    _presentHelper.Resolution.Height >= 3000);

                eventHappened(this, new PlaybackEventArgs(PlaybackEvent.MediaOpened,  notSupported ? null : _presentHelper ));
            }
        }

        protected virtual void NotifyMediaUpdated()
        {
            var eventHappened = MediaEventHappened;
            if (eventHappened != null)
            {
                eventHappened(this, new PlaybackEventArgs(PlaybackEvent.MediaUpdated));
            }
        }

        protected virtual void NotifyMediaClosed()
        {
            var eventHappened = MediaEventHappened;
            if (eventHappened != null)
            {
                eventHappened(this, new PlaybackEventArgs(PlaybackEvent.MediaClosed));
            }
        }

        protected virtual void NotifyMediaFailed(Exception e)
        {
            var eventHappened = MediaEventHappened;
            if (eventHappened != null)
            {
                eventHappened(this, new PlaybackEventArgs(PlaybackEvent.MediaFailed, e));
            }
        }

        /// <summary>
        /// needUndoAction is carried in the event arguments; OnMediaEvent always passes false.
        /// </summary>
        protected virtual void NotifyOutOfMemory(bool needUndoAction)
        {
            var eventHappened = MediaEventHappened;
            if (eventHappened != null)
            {
                eventHappened(this, new PlaybackEventArgs(PlaybackEvent.OutOfMemory, needUndoAction));
            }
        }     

        protected virtual void NotifyNotEnoughPhysicalMemory()
        {
            var eventHappened = MediaEventHappened;
            if (eventHappened != null)
            {
                eventHappened(this, new PlaybackEventArgs(PlaybackEvent.NotEnoughPhysicalMemory));
            }
        }

        protected virtual void NotifyPositionChanged(long position)
        {
            var eventHappened = MediaEventHappened;
            if (eventHappened != null)
            {
                eventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.PositionChanged, position));
            }
        }

        protected virtual void NotifyImageUpdated(PresentImageArgs args)
        {
            var eventHappened = MediaEventHappened;
            if (eventHappened != null)
            {
                eventHappened(this, PlaybackEventArgs.Create(PlaybackEvent.ImageUpdated, args));
            }
        }

        protected virtual void NotifyStateChanged(PlaybackState state)
        {
            var eventHappened = MediaEventHappened;
            if (eventHappened != null)
            {
                eventHappened(this, new PlaybackEventArgs(PlaybackEvent.StateChanged, state));
            }
        }

        #endregion Protected Events

        #region Virtual Functions for subclass

        /// <summary>
        /// Hooks for subclasses that build their own graphs; the base versions do nothing.
        /// </summary>
        public virtual void BuildGraph(PlayBackSource source)
        {            
        }

        public virtual void BuildGraphAsync(PlayBackSource source)
        {        
        }

        public virtual void SetEditingMode(bool isEnabled)
        {
        }
        #endregion Virtual Functions for subclass
    }
}
