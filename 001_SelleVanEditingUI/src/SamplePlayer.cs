/*
 * A WPF Image that displays frames rendered by a SamplePlayback engine and turns the engine's
 * events into frame-based notifications for its listeners. Load hands a timeline to the engine,
 * which builds a graph on its own dispatcher. When the engine reports a video format, the control
 * maps a shared memory section, gives its address to the engine as the frame buffer, and binds an
 * InteropBitmap over the same section. Each position update then only has to invalidate that
 * bitmap to show the new frame. Play, Pause, Stop, Refresh and Seek do nothing until
 * _isGraphLoaded has been set by the engine's VideoFormatConfiged event.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.InteropServices;


using SelleVan.Editing;
using SelleVan.Preview.Interface;
using NEE;
using SelleVan.Utilities;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Positions exposed through Seek and position events are frame counts, while the engine works
    /// in durations; _frameRate converts between the two.
    /// </summary>
    public class SamplePlayer : System.Windows.Controls.Image, IPlayback, IBackgroundRender, IDisposable
    {
        public static readonly DependencyProperty FileSourceProperty =
            DependencyProperty.Register("FileSource", typeof(string), typeof(SamplePlayer),
            new UIPropertyMetadata(String.Empty, OnFileSourceChanged));

        public static readonly DependencyProperty IsDisableAudioProperty =
           DependencyProperty.Register("IsDisableAudio", typeof(bool), typeof(SamplePlayer),
           new UIPropertyMetadata(false));


        public SamplePlayer()
        {
            // An origin of (0.5, 0.5) turns the displayed frame half a turn about its centre
            // rather than about its top-left corner.
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = new RotateTransform(180);

        }

        #region Public Properties

        public string FileSource
        {
            get { return (string)GetValue(FileSourceProperty); }
            set { SetValue(FileSourceProperty, value); }
        }

        private static void OnFileSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public bool IsDisableAudio
        {
            get { return (bool)GetValue(IsDisableAudioProperty); }
            set { SetValue(IsDisableAudioProperty, value); }
        }

        #endregion

        protected SamplePlayback Playback
        {
            get
            {
                if (_playback == null)
                {
                    // The engine is created on first access, and the event is subscribed only
                    // then, so each engine instance gets one handler.
                    _playback = SamplePlayback.CreateObject<SamplePlayback>(true);
                    _playback.MediaEventHappened += Playback_MediaEventHappened;
                }
                return _playback;
            }
        }

        ~SamplePlayer()
        {
            // The finalizer runs the same cleanup as an explicit Dispose, releasing the engine and
            // the mapped section.
            Dispose();
        }

        private bool CompareVideoFormat(NeTimeline t1, NeTimeline t2)
        {
            // The answer "formats differ" (true) is returned without comparing when there is no
            // previous timeline, it is empty, or the new one is null, so Load forces a rebuild in
            // those cases.
            if (null != t1 && t1.Duration > 0 && null != t2)
            {
            }
            else
            {
                return true;
            }
            bool b = true;
            TLVideoFormat vdfmt1 = t1.GetGroup(0).OutputFormat.VideoFormat;
            TLVideoFormat vdfmt2 = t2.GetGroup(0).OutputFormat.VideoFormat;
            // All five fields must match for a false result. A change in any one of them, such as
            // frame duration alone, returns true and forces a rebuild.
            if ((vdfmt1.AspectRatio == vdfmt2.AspectRatio) && (vdfmt1.Height == vdfmt2.Height) && (vdfmt1.Width == vdfmt2.Width)
               && (vdfmt1.PreviewQuality == vdfmt2.PreviewQuality) && (vdfmt1.FrameDuration == vdfmt2.FrameDuration))
            {
                b = false;
            }

            // Even when the formats match, the new timeline's group 0 output is switched to RGB
            // colour and written back, so the graph is always built with an RGB output.
            var format = t2.GetGroup(0).OutputFormat;
            vdfmt2.Color = TLColorSpace.eTLColorSpace_RGB;
            format.VideoFormat = vdfmt2;
            t2.GetGroup(0).OutputFormat = format;

            return b;

        }

        public void Load(NeTimeline timeline, double frameRate, bool isForceRebuild, string timelineId)
        {
            // The comparison runs before _timeline is replaced, so it compares the previous
            // timeline with the incoming one.
            if (CompareVideoFormat(_timeline, timeline))
            {
                isForceRebuild = true;
            }
            _timelineId = timelineId;
            _timeline = timeline;
            _frameRate = frameRate;

            // A null or zero-length timeline closes the engine and returns without pausing or
            // rebuilding.
            if (null == _timeline || _timeline.Duration <= 0)
            {
                Reset();
                return;
            }

            // Pause runs before the rebuild. It also queues a SeekCurrent on the engine's
            // dispatcher ahead of the BuildGraph call below.
            Pause();

            // Graph work runs on the engine's dispatcher, not the UI dispatcher, and is queued
            // without waiting, so Load returns before the graph exists.
            Playback.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!_isGraphLoaded || isForceRebuild)
                {
                    _playback.BuildGraph(_timeline);
                }
                else
                {
                    //不管是否需要重建播放图，只要是播放器common engine的情况下就重建，以保证时间线后续操作都能正常同步到图中
                    _playback.BuildGraph(_timeline);
                }

                // Editing mode and pause leave a rebuilt graph stopped on a still frame, matching
                // what Pause does later.
                _playback.SetEditingMode(true);
                _playback.Pause();
            }));
        }

        void Playback_MediaEventHappened(object sender, PlaybackEventArgs e)
        {
            try
            {
                // GraphLoaded is forwarded to listeners straight away and returns, so it never
                // reaches the queued block below.
                if (e.Event == PlaybackEvent.GraphLoaded)
                {
                    this.Dispatcher.TryInvoke(new Action(() =>
                    {
                        NotifyPlaybackEvent(sender, e);
                    }));
                    return;
                }
                else if (e.Event == PlaybackEvent.Invalidated)
                {
                    this.Dispatcher.TryInvoke(DispatcherPriority.DataBind, new Action(() =>
                    {
                        // A new section is made only when there is no bitmap yet or the engine's
                        // frame size has changed. Repeated format events at the same size reuse
                        // the existing buffer.
                        if (null == _bitmapSource || (_bitmapSource.Width != _playback.Width || _bitmapSource.Height != _playback.Height))
                        {
                            // The buffer holds 4 bytes per pixel. For example, 1920 × 1080 × 32 /
                            // 8 = 8,294,400 bytes.
                            uint size = (uint)((_playback.Width * _playback.Height * PixelFormats.Bgr32.BitsPerPixel) / 8);
                            IntPtr oldMapping = _mapHandle;
                            IntPtr oldView = _mapView;
                            // Passing INVALID_HANDLE_VALUE as the file handle asks Windows for a
                            // section backed by the paging file rather than by a file on disk.
                            IntPtr ptr = CreateFileMapping((IntPtr)INVALID_HANDLE_VALUE, IntPtr.Zero, (uint)PAGE_READWRITE,
                                                                                               0, size, null);
                            IntPtr view = MapViewOfFile(ptr, (uint)FILE_MAP_ALL_ACCESS,
                                                                                            0, 0, size);
                            // The engine writes frames into this view, and the bitmap below reads
                            // the same memory, so no copy is needed per frame.
                            _playback.BufferHanle = view;
                            _mapHandle = ptr;
                            _mapView = view;

                            // The stride is one row of Bgr32 pixels, for example 1920 × 4 = 7680
                            // bytes.
                            _bitmapSource = Imaging.CreateBitmapSourceFromMemorySection(ptr,
                                    _playback.Width, _playback.Height,
                                    PixelFormats.Bgr32,
                                    _playback.Width * PixelFormats.Bgr32.BitsPerPixel / 8, 0) as InteropBitmap;
                            this.Source = _bitmapSource;
                            // The old view and handle are released only after the engine and the
                            // Image have moved to the new section, so neither is left pointing at
                            // unmapped memory.
                            ReleaseSection(oldView, oldMapping);
                        }

                    }));
                }
                else if (e.Event == PlaybackEvent.CurrentPositionUpdated)
                {
                    this.Dispatcher.TryInvoke(DispatcherPriority.Render, new Action(() =>
                    {
                        if (null != _bitmapSource)
                        {
                            // Invalidate makes WPF re-read the shared memory, which at this point
                            // holds the frame the engine just wrote.
                            _bitmapSource.Invalidate();
                        }
                    }));
                }

                // GraphLoaded returns above. Invalidated (the same event as VideoFormatConfiged) and
                // CurrentPositionUpdated get here after queuing their work.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    if (e.Event == PlaybackEvent.Stop || e.Event == PlaybackEvent.GraphLoaded)
                    {
                        _isGraphLoaded = false;
                    }

                    if (e.Event == PlaybackEvent.StateChanged)
                    {
                        // The engine's state is kept in _state each time a StateChanged event
                        // arrives.
                        _state = (PlaybackState)e.Data;
                    }
                    else if (e.Event == PlaybackEvent.EOS_JUMP)
                    {
                        _isGraphLoaded = false;
                    }
                    else if (e.Event == PlaybackEvent.VideoFormatConfiged)
                    {
                        // This is the only place _isGraphLoaded becomes true. Until the engine
                        // reports a video format, the transport methods stay inert.
                        _isGraphLoaded = true;
                    }
                    else if (e.Event == PlaybackEvent.CurrentPositionUpdated)
                    {
                        // 从 time 模式换算到 帧模式
                        e.Data = TimelineHelper.DurationToFrameCount((long)e.Data, _frameRate);
                    }

                    NotifyPlaybackEvent(sender, e);
                }));

            }catch(Exception exp)
            {
                NVTrace.ExceptionOutput(exp);
            }
        }

        private void NotifyPlaybackEventAsync(object sender, PlaybackEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var handler = PlaybackEventChanged;
                if (null != handler)
                {
                    handler(sender, e);
                }
            }));
        }

        private void NotifyPlaybackEvent(object sender, PlaybackEventArgs e)
        {
            var handler = PlaybackEventChanged;
            if (null != handler)
            {
                handler(sender, e);
            }
        }

        public event EventHandler<PlaybackEventArgs> PlaybackEventChanged;

        public void Seek(long position, bool async)
        {
            // Listeners hear the requested frame before any check, so a position display follows
            // the request even when no graph is loaded.
            NotifyPlaybackEvent(this, new PlaybackEventArgs(PlaybackEvent.CurrentPositionUpdated, position));
            if (!_isGraphLoaded)
            {
                return;
            }

            if (null != _timeline && _timeline.Duration > 0)
            {
                var maxFC = TimelineHelper.DurationToFrameCount(_timeline.Duration, _frameRate);

                // The position is clamped to the last frame. With a timeline of 250 frames, a
                // request for 300 becomes 249.
                if (position >= maxFC)
                {
                    position = maxFC - 1;
                }

                // The engine seeks in durations, so the frame number is converted back to a
                // duration with the same frame rate.
                var lCurrent = TimelineHelper.FrameCountToDuration(position, _frameRate);
                _playback.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _playback.Seek(lCurrent, async);
                }));
            }
        }

        void Reset()
        {
            if (null != _playback)
            {
                // Invoke blocks the caller until the engine has closed on its own dispatcher.
                _playback.Dispatcher.Invoke(new Action(() =>
                {
                    _playback.Close();
                }));

            }

        }

        public void Play()
        {
            if (_isGraphLoaded)
            {
                // Play leaves editing mode before starting. Pause and Load put it back.
                _playback.Dispatcher.Invoke(new Action(() =>
                {
                    _playback.SetEditingMode(false);
                    _playback.Play();
                }));
            }
        }

        public void Pause()
        {
            if (_isGraphLoaded)
            {
                _playback.Dispatcher.Invoke(new Action(() =>
                {
                    _playback.SetEditingMode(true);
                    _playback.Pause();
                }));
            }

            // Refresh runs whether or not the pause happened, but it also does nothing unless a
            // graph is loaded.
            Refresh();
        }

        public void Stop()
        {
            if (_isGraphLoaded)
            {
                _playback.Dispatcher.Invoke(new Action(() =>
                {
                    _playback.Pause();
                    _playback.Stop();
                }));
            }
        }

        public void Refresh()
        {
            if (_isGraphLoaded)
            {
                _playback.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Seeking to the current position makes the engine render the present frame
                    // again.
                    _playback.SeekCurrent();
                }));
            }
        }

        public void Dispose()
        {
            if (_playback != null)
            {
                // The engine is released before the section it writes into is unmapped.
                _playback.Dispose();
                _playback = null;
            }
            // Handles are zeroed after release, so a second call from the finalizer finds nothing
            // left to free.
            ReleaseSection(_mapView, _mapHandle);
            _mapView = IntPtr.Zero;
            _mapHandle = IntPtr.Zero;
            _bitmapSource = null;
        }

        private static void ReleaseSection(IntPtr view, IntPtr mapping)
        {
            // Either handle may be zero, for example before any frame size was known. Each is
            // released only if set.
            if (view != IntPtr.Zero)
            {
                UnmapViewOfFile(view);
            }
            if (mapping != IntPtr.Zero)
            {
                CloseHandle(mapping);
            }
        }

        public double SpeedRatio
        {
            get
            {
                // The ratio always reads 1.0, and the setter ignores any value given.
                return 1.0;
            }
            set { }
        }

        public void UpdateAudioFormat(NeTimeline timeline, double frameRate)
        { }

        public double Volume
        {
            get
            {
                // Volume always reads 1.0, and assignments are discarded.
                return 1.0;
            }
            set { }
        }

        #region IBackgroundRender Interface
        /// <summary>
        /// These background-render members satisfy IBackgroundRender but perform no work.
        /// </summary>
        public void StartBR() { }
        public void StopBR() { }
        public void EnableBR(bool isEnable) { }
        public void UpdateBRRegion(long start, long duration) { }
        #endregion

        #region Private Fileds
        /// <summary>
        /// These are the Win32 values for a paging-file mapping, read/write page protection and
        /// full view access, used only with CreateFileMapping and MapViewOfFile.
        /// </summary>
        private const int INVALID_HANDLE_VALUE = -1;
        private const int PAGE_READWRITE = 0x04;
        private const int FILE_MAP_ALL_ACCESS = 0xF001F;

        [DllImportAttribute("kernel32.dll", SetLastError = true)]
        static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpFileMappingAttributes, uint flProtect, uint dwMaximumSizeHigh,
                                                                                                    uint dwMaximumSizeLow, string lpName);

        [DllImportAttribute("kernel32.dll", SetLastError = true)]
        static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHigh,
                                                                                      uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

        [DllImportAttribute("kernel32.dll", SetLastError = true)]
        static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImportAttribute("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Other members use this field directly rather than the Playback property, relying on it
        /// having been created during Load.
        /// </summary>
        private SamplePlayback _playback = null;
        InteropBitmap _bitmapSource = null;
        private IntPtr _mapHandle = IntPtr.Zero;
        private IntPtr _mapView = IntPtr.Zero;

        /// <summary>
        /// Set by VideoFormatConfiged, and cleared by Stop and EOS_JUMP events. It gates every
        /// transport call.
        /// </summary>
        private bool _isGraphLoaded = false;
        /// <summary>
        /// Supplied on each Load and used for every frame-to-duration conversion in both
        /// directions.
        /// </summary>
        private double _frameRate;
        private NeTimeline _timeline;

        private string _timelineId;

        private PlaybackState _state;
        #endregion
    }
}
