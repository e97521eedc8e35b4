/*
 * Drives one media playback component from a single dispatcher thread and exposes its state as
 * notifying properties. The constructor captures the creating thread's dispatcher. Setup builds a
 * source and a target, configures the component and optionally starts playback; Run then starts a
 * 100 ms timer and pumps that dispatcher. Most public requests are queued onto that thread. Some,
 * such as seeks, speed changes and the display area, are only recorded and applied on the next
 * timer tick. Component signals arrive through PushEvent and update State, Speed, CurrentTrack and
 * PlaybackError. BeginDispose clears the dispatcher field, stops and releases the component, then
 * shuts the dispatcher loop down.
 */
using NMCoFoundationLib;
using NMPlaybackComponentLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Ellemex.Framework.GlobalThumbnailProvider;
using Ellemex.Framework.Toolkit;

namespace Ellemex.Recode.Helper
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal sealed class PttMediaPlayback : NotifyPropertyBase, IDisposable, INMCFEventQueue, INMPCD3D9SurfaceRenderingCallback
    {
        /// <summary>
        /// The factories are static, so every instance of this class creates its targets and
        /// sources through the same two objects.
        /// </summary>
        private static readonly NMPCMediaTargetFactory mediaTargetFactory = new NMPCMediaTargetFactoryClass();
        private static readonly NMPCMediaSourceFactory mediaSourceFactory = new NMPCMediaSourceFactoryClass();
        private bool _alreadyReleasing = false;
        /// <summary>
        /// Candidate speeds offered to the user: negative values play backwards and 1 is normal
        /// speed. InitializeSpeeds narrows them to what the loaded media allows.
        /// </summary>
        private static readonly IEnumerable<double> predefinedSpeeds = new double[] { -60, -18, -3, -2, 1, 2, 3, 18, 60 };
        private PlaybackError _playbackError;
        private double _speed;
        private MediaPlayerState _state;
        private TimeSpan _position;
        private TimeSpan _duration;
        private int _currentTrack;
        private string _renderingMode;
        private bool _canSeek;
        private bool _canRotateVideo;
        private bool _isVideoRotated;
        private CanNextPrevious _canStepFrame = new CanNextPrevious();
        /// <summary>
        /// Holds only normal speed until InitializeSpeeds replaces it after setup.
        /// </summary>
        private IEnumerable<double> _availableSpeeds = new double[] { 1 };

        private NMPlaybackComponentLib.NMPCAdvancedMediaPlaybackClass mediaPlayback;

        /// <summary>
        /// Set to null by BeginDispose. Every BeginInvoke helper checks it, so requests made after
        /// disposal are silently dropped.
        /// </summary>
        private Dispatcher threadDispatcher;
        /// <summary>
        /// Holds the stream adapter for a local file, so ReleaseSource can dispose it once the
        /// component has been shut down.
        /// </summary>
        private object sourceToCleanup;

        /// <summary>
        /// Stays empty unless TrySetRenderingModeControl succeeds. While it is empty,
        /// SetRenderingMode rejects every mode.
        /// </summary>
        private IEnumerable<string> renderingModes = new List<string>();
        /// <summary>
        /// A pending seek target, consumed and cleared by UpdatePosition on the next timer tick.
        /// Later requests overwrite earlier ones before they are applied.
        /// </summary>
        private TimeSpan? seekingPosition = null;
        private bool isSmartResizeEnabled;
        private bool isSmartSharpenEnabled;
        private bool isSmartColorEnabled;
        /// <summary>
        /// A pending speed request, applied and then cleared by UpdateSpeed on each tick.
        /// </summary>
        private double? requestedSpeed = null;
        private string defaultAudioTrackName = string.Empty;
        private DispatcherTimer updateTimer;
        /// <summary>
        /// The latest display size not yet passed to the component. The timer tick sends it once
        /// and then resets it to null.
        /// </summary>
        private Size? displayArea = null;
        /// <summary>
        /// True only when setup named a rendering mode and the target is a window handle or a D3D
        /// image. It gates rendering-mode selection and the smart features.
        /// </summary>
        private bool canSetRenderingMode;
        private bool isD3DImage;

        internal PttMediaPlayback()
        {
            // The dispatcher of the constructing thread becomes the playback thread. Run must
            // later pump this same dispatcher, or queued requests never execute.
            threadDispatcher = Dispatcher.CurrentDispatcher;
            mediaPlayback = new NMPCAdvancedMediaPlaybackClass();
        }

        internal void BeginPlayAgain()
        {
            // Used when the media completes with repeat on: it rewinds to the start and resumes,
            // both in one queued step.
            BeginInvoke(() =>
                {
                    mediaPlayback.Seek(TimeSpan.Zero);
                    mediaPlayback.TryPlay();
                });
        }

        internal void BeginPlay()
        {
            BeginInvoke(() =>
            {
                mediaPlayback.RunControlInterface<INMPCRTPlayback>(playback =>
                    {
                        // Play is called only from the paused or stopped state, so calling this
                        // while already playing only resets the speed.
                        if (playback.IsPaused() || playback.IsStopped())
                        {
                            playback.Play();
                        }

                        // A playback speed of 1 is default after switching from
                        // pause to play, so the shadow variable is updated 
                        requestedSpeed = 1.0;

                        // Force new speed setting
                        mediaPlayback.TrySetPlaybackSpeedTo(1);
                    });
            });
        }

        internal void BeginPause()
        {
            BeginInvoke(() =>
                {
                    // A FileLoadException raised while pausing is swallowed, so a queued pause
                    // cannot end the dispatcher loop with that exception.
                    try
                    {
                        mediaPlayback.RunControlInterface<INMPCRTPlayback>(playback =>
                            {
                                if (!playback.IsPaused())
                                {
                                    playback.Pause();
                                }
                            });
                    }
                    catch (System.IO.FileLoadException)
                    {
                    }
                });
        }

        public void BeginPlaybackStop()
        {
            // Queued like the other requests. After disposal it does nothing, because BeginInvoke
            // finds no dispatcher.
            BeginInvoke(() => PlaybackStop(true));
        }

        /// <summary>
        /// Request setting the playback speed.
        /// </summary>
        /// <param name="speed">Requested playback speed: global speed or frame speed.</param>
        internal void BeginSetSpeed(double speed)
        {
            // Only records the speed. UpdateSpeed applies it on the next tick, and drops it if
            // playback is paused at that moment.
            BeginInvoke(() => requestedSpeed = speed);
        }

        internal void BeginSeek(TimeSpan position)
        {
            // Only records the target. The seek itself happens in UpdatePosition on the next tick.
            BeginInvoke(() => seekingPosition = position);
        }

        internal void IncreasePositionBy(TimeSpan delta)
        {
            BeginInvoke(() =>
            {
                // Starts from any pending seek, so repeated steps between ticks add up. At 10 s,
                // two +5 s steps give a pending seek to 20 s. A result below zero is dropped, not
                // clamped: at 3 s, a step of −5 s changes nothing.
                TimeSpan adjustedPosition = seekingPosition ?? mediaPlayback.GetPosition();
                adjustedPosition += delta;
                if (adjustedPosition >= TimeSpan.Zero)
                {
                    seekingPosition = adjustedPosition;
                }
            });
        }

        internal void BeginFrameStepGoForward()
        {
            BeginInvoke(() => mediaPlayback.FrameStepGoForward());
        }

        internal void BeginFrameStepGoBackward()
        {
            BeginInvoke(() => mediaPlayback.FrameStepGoBackward());
        }

        private void StartPlayback()
        {
            // Setup relies on this throwing when play cannot start, so it can trace the failure
            // and rethrow it to its caller.
            if (!mediaPlayback.TryPlay())
            {
                throw new InternalException("Playback interface is mandatory!");
            }
        }

        /// <summary>
        /// Each of these properties stores its value through the base class helper, passing its own
        /// name. They are set from Setup, from the timer tick and from PushEvent.
        /// </summary>
        public PlaybackError PlaybackError
        {
            get { return _playbackError; }
            set { this.UpdateNotifyableProperty(ref _playbackError, value, "PlaybackError"); }
        }

        public double Speed
        {
            get { return _speed; }
            set { this.UpdateNotifyableProperty(ref _speed, value, "Speed"); }
        }

        public MediaPlayerState State
        {
            get { return _state; }
            set { this.UpdateNotifyableProperty(ref _state, value, "State"); }
        }

        public TimeSpan Position
        {
            get { return _position; }
            set { this.UpdateNotifyableProperty(ref _position, value, "Position"); }
        }

        public TimeSpan Duration
        {
            get { return _duration; }
            set { this.UpdateNotifyableProperty(ref _duration, value, "Duration"); }
        }

        public int CurrentTrack
        {
            get { return _currentTrack; }
            set { this.UpdateNotifyableProperty(ref _currentTrack, value, "CurrentTrack"); }
        }

        public string RenderingMode
        {
            get { return _renderingMode; }
            set { this.UpdateNotifyableProperty(ref _renderingMode, value, "RenderingMode"); }
        }

        public bool CanSeek
        {
            get { return _canSeek; }
            set { this.UpdateNotifyableProperty(ref _canSeek, value, "CanSeek"); }
        }

        public CanNextPrevious CanStepFrame
        {
            get { return _canStepFrame; }
            set { this.UpdateNotifyableProperty(ref _canStepFrame, value, "CanStepFrame"); }
        }

        public bool CanRotateVideo
        {
            get { return _canRotateVideo; }
            set { this.UpdateNotifyableProperty(ref _canRotateVideo, value, "CanRotateVideo"); }
        }

        public IEnumerable<double> AvailableSpeeds
        {
            get { return _availableSpeeds; }
            set { this.UpdateNotifyableProperty(ref _availableSpeeds, value, "AvailableSpeeds"); }
        }

        public bool IsVideoRotated
        {
            get { return _isVideoRotated; }
            set { this.UpdateNotifyableProperty(ref _isVideoRotated, value, "IsVideoRotated"); }
        }

        /// <summary>
        /// Read by PushEvent. It decides whether completion restarts playback and whether some read
        /// or eject errors only mark the state as an error.
        /// </summary>
        public bool IsRepeatActive { get; set; }

        internal void Setup(MediaPlayerSetupEventArgs e)
        {
            // Runs on the calling thread and calls the component directly. Requests it queues,
            // such as the video window, display area or an initial pause, run only once Run pumps
            // the dispatcher.
            TrySetThreadIdentifier(e);
            if (e.Source == null)
            {
                throw new InvalidOperationException("Playback needs source.");
            }

            // Example: a non-empty mode with a D3D image target enables mode selection, but an
            // empty mode disables it for any target type.
            canSetRenderingMode = !String.IsNullOrEmpty(e.RenderingMode) &&
                                  (e.TargetType == RenderingTargetType.WinHandle || e.TargetType == RenderingTargetType.D3DImage);
            isD3DImage = e.TargetType == RenderingTargetType.D3DImage;
            defaultAudioTrackName = e.DefaultAudioTrackName;

            MediaPlaybackSetup(e);
            // A D3D image target renders through RenderSurface callbacks instead of a window, so
            // it gets no window handle or display area.
            if (e.TargetType != RenderingTargetType.D3DImage)
            {
                SetVideoWindow(e.TargetWindow);
                SetDisplayArea(e.DisplayArea);
            }

            // Must follow MediaPlaybackSetup, because rendering-mode filtering reads
            // isSmartResizeEnabled, which that step sets.
            MediaPlaybackInitialize(e);

            SetReferenceWindow(e.WindowHandle);
            SetStartPosition(e.StartPosition);

            // Rotation is offered only when smart resize was enabled during setup, so it is never
            // offered for timeline sources.
            CanRotateVideo = isSmartResizeEnabled && mediaPlayback.CanRotateVideo();

            // A paused start queues a pause instead of playing. The pause takes effect only when
            // the dispatcher loop runs.
            if (!e.IsPaused)
            {
                try
                {
                    StartPlayback();
                }
                catch (InternalException internalException)
                {
                    Trace.TraceInformation(internalException.ToString());
                    throw;
                }
            }
            else
            {
                BeginPause();
            }
        }

        private void MediaPlaybackSetup(MediaPlayerSetupEventArgs e)
        {
            INMPCMediaTarget target = null;
            INMPCMediaSource source = null;

            try
            {
                // Order matters here. The content handler is created first, then the OnSetup
                // callback runs and this instance is registered as the event queue. Optional
                // features follow, then EndSetup, and only after that rotation, sharpen, colour
                // and the AfterSetup callback.
                target = CreateMediaTarget(e);
                source = CreateMediaSource(e);
                // If the device path yields no source, nothing is configured and Setup still
                // continues with the rest of initialisation.
                if (target != null && source != null)
                {
                    mediaPlayback.CreateContentHandler(source, target);
                    var uriWithSetupCallback = e.Source as UriWithSetupCallback;
                    if ((uriWithSetupCallback != null) && (uriWithSetupCallback.OnSetup != null))
                    {
                        uriWithSetupCallback.OnSetup(mediaPlayback);
                    }

                    // Registers this object as the event queue, so component signals reach
                    // PushEvent.
                    mediaPlayback.RunSetupInterface<INMPCSetupEventQueue>(setupEventQueue =>
                    {
                        setupEventQueue.SetupEventQueue(this, null);
                    });

                    // no special functions for timeline
                    if (e.SourceType != "NMPC.SourceType.Timeline..{319C2CF0-284E-4efb-9647-87C6DB610A5C}")
                    {
                        // Each flag is true only if the component accepted the feature. Sharpen
                        // and colour are also never tried for D3D image targets.
                        isSmartResizeEnabled = canSetRenderingMode && mediaPlayback.TryEnableSmartResize();
                        isSmartSharpenEnabled = !isD3DImage && canSetRenderingMode && mediaPlayback.TryEnableSmartSharpen();
                        isSmartColorEnabled = !isD3DImage && canSetRenderingMode && mediaPlayback.TryEnableSmartColor();
                        mediaPlayback.TrySetFrameRateOptimization(e.IsFrameRateOptimizationEnabled);
                    }

                    SetVideoRenderer(e.VideoRenderer);
                    SetHardwareAcceleration(e.HardwareAcceleration);

                    // Rotation, sharpen and colour are applied after EndSetup. Sharpen and colour
                    // are turned on only when both the request and the earlier enable call
                    // succeeded.
                    mediaPlayback.EndSetup();

                    mediaPlayback.SetVideoRotation(e.VideoRotation);
                    mediaPlayback.SetSmartSharpen(e.IsHighDefUpscaleEnabled && isSmartSharpenEnabled);
                    mediaPlayback.SetSmartColor(e.IsAutoColorEnabled && isSmartColorEnabled);

                    if (uriWithSetupCallback != null && uriWithSetupCallback.AfterSetup != null)
                    {
                        uriWithSetupCallback.AfterSetup(mediaPlayback);
                    }
                }
            }
            finally
            {
                // The local source and target references are released in every case, including
                // when a factory call or a setup step throws.
                if (source != null)
                {
                    Marshal.ReleaseComObject(source);
                }

                if (target != null)
                {
                    Marshal.ReleaseComObject(target);
                }
            }
        }

        internal void SetVideoWindow(IntPtr handle)
        {
            BeginInvoke(() =>
            {
                // Queued onto the playback thread, so calls from other threads are marshalled
                // there.
                mediaPlayback.RunControlInterface<INMPCRTVideoWindow>(videoWindow => { videoWindow.SetWindowHandle(handle); });
            });
        }

        internal void SetDisplayArea(Size size)
        {
            // The size is only recorded. The timer tick passes it to the component, so a burst of
            // resizes between ticks costs one call.
            BeginInvoke(() => { displayArea = size; });
        }

        private void MediaPlaybackInitialize(MediaPlayerSetupEventArgs e)
        {
            // Audio settings come first. Rendering mode, speeds and frame-step abilities are then
            // read back from the now-configured component.
            mediaPlayback.SetMute(e.Mute);
            mediaPlayback.SetVolume(e.Volume);
            mediaPlayback.SetDynamicRangeControl(e.DynamicRangeControl, e.CompressionLevel);
            mediaPlayback.SetAudioOutputMode(e.AudioOutputMode);
            mediaPlayback.SetAudioPostProcessing(e.IsAudioPostProcessingDisabled);
            InitializeRenderingMode(e);
            InitializeSpeeds();
            InitializeFrameStepCapabilites();
        }

        private void InitializeFrameStepCapabilites()
        {
            mediaPlayback.RunControlInterface<INMPCRTFrameStep>(framestep =>
            {
                try
                {
                    // If the component reports that frame stepping is not implemented,
                    // CanStepFrame keeps its default value.
                    CanStepFrame = new CanNextPrevious { CanNext = framestep.FrameStepCanGoForward(), CanPrevious = framestep.FrameStepCanGoBackward()};
                }
                catch(NotImplementedException)
                {
                }
            });
        }

        private void InitializeSpeeds()
        {
            mediaPlayback.RunControlInterface<INMPCRTPlaybackSpeed>(speedControl =>
            {
                // Keeps each predefined speed that the control both allows and considers valid.
                double[] speedsUserCanSet = predefinedSpeeds.Where(speed => speedControl.CanSetPlaybackSpeed(speed) && speedControl.IsValidPlaybackSpeed(speed)).ToArray();
                IEnumerable<double> restOfSpeeds = predefinedSpeeds.Except(speedsUserCanSet);
                // Each remaining speed is replaced by the nearest speed the control offers. Union
                // removes duplicates and the list is sorted. If 18 and 60 both map to 3, the list
                // holds 3 only once.
                IEnumerable<double> speedsForRestOfSpeeds = restOfSpeeds.Select(speed => speedControl.GetNearestPossiblePlaybackSpeed(speed));
                AvailableSpeeds = speedsUserCanSet.Union(speedsForRestOfSpeeds).OrderBy(speed => speed).ToList();
            });
        }

        private static bool TryGetLocalPath(MediaPlayerSetupEventArgs e, out string mediaPath)
        {
            mediaPath = string.Empty;

            if (e.SourceType == "NMPC.SourceType.File..{33E82F21-E596-4dce-B21E-9E6E38DCE7A9}")
            {
                Uri uri = e.Source;
                if (uri != null)
                {
                    mediaPath = uri.LocalPath;
                }
            }
            return !string.IsNullOrEmpty(mediaPath);
        }

        private void InitializeRenderingMode(MediaPlayerSetupEventArgs e)
        {
            // The requested mode is applied only if the available modes could be read first.
            // Otherwise renderingModes stays empty.
            if (canSetRenderingMode && TrySetRenderingModeControl())
            {
                SetRenderingMode(e.RenderingMode);
            }
        }

        private void SetReferenceWindow(IntPtr windowHandle)
        {
            // Called during Setup for every target type. It acts only if the component provides
            // the D3D9 surface rendering control.
            mediaPlayback.RunControlInterface<INMPCRTD3D9SurfaceRendering>(surfaceRendering => surfaceRendering.SetReferenceWindow(windowHandle) );
        }

        internal void SetReferenceResolution(Size size)
        {
            BeginInvoke(() =>
            {
                mediaPlayback.RunControlInterface<INMPCRTD3D9SurfaceRendering>(surfaceRendering =>
                {
                    // Width and height are truncated to integers, so 1280.7 × 720.4 becomes 1280 ×
                    // 720.
                    var referenceResolution = new NMPlaybackComponentLib.tagSIZE { cx = (int)size.Width, cy = (int)size.Height };
                    surfaceRendering.SetReferenceResolution(referenceResolution);
                });
            });
        }

        private bool TrySetThreadIdentifier(MediaPlayerSetupEventArgs e)
        {
            // Names the playback thread once, from this object's hash code, if it has no name yet.
            // After disposal the field is null and it returns false.
            if (threadDispatcher != null)
            {
                if (string.IsNullOrEmpty(threadDispatcher.Thread.Name))
                {
                    threadDispatcher.Thread.Name = string.Format("PlaybackThread ({0})", GetHashCode());
                }
                return true;
            }
            return false;
        }

        private void SetStartPosition(TimeSpan startPosition)
        {
            mediaPlayback.RunControlInterface<INMPCRTSeeking>(seeking =>
                {
                    CanSeek = seeking.CanSeek();
                    // Also publishes CanSeek. A zero start position skips the seek, leaving the
                    // media at its initial position.
                    if (CanSeek && startPosition.TotalSeconds != 0)
                    {
                        seeking.SeekToPosition(startPosition);
                    }
                });
        }

        public delegate void PlaybackResourcesReleasedEvent();
        
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event PlaybackResourcesReleasedEvent OnPlaybackResourcesReleased = delegate { };
        public event EventHandler OnRenderSurface = delegate { };

        internal void SetRenderingMode(string mode)
        {
            BeginInvoke(() =>
            {
                // Only modes read during initialisation are accepted. Others are traced and
                // ignored, and RenderingMode keeps its previous value.
                if (!renderingModes.Contains(mode))
                {
                    Trace.TraceInformation(mode + " is currently not supported. New mode will be ignored.");
                }
                else
                {
                    mediaPlayback.RunControlInterface<INMPCRTRenderingModeControl>(
                    renderingModeControl =>
                    {
                        renderingModeControl.SetCurrentRenderingMode(mode, null);
                        // RenderingMode is updated only after the control has been told about the
                        // new mode.
                        RenderingMode = mode;
                    });
                }
            });
        }

        internal void SetVolume(double volume)
        {
            BeginInvoke(() => mediaPlayback.SetVolume(volume));
        }

        internal void SetMute(bool mute)
        {
            BeginInvoke(() => mediaPlayback.SetMute(mute));
        }

        internal void SetVideoRenderer(string renderer)
        {
            BeginInvoke(() => mediaPlayback.SetVideoRenderer(renderer));
        }

        internal void BeginRotateVideo(int angle)
        {
            // Applied directly on the playback thread, without checking CanRotateVideo.
            BeginInvoke(() => mediaPlayback.SetVideoRotation(angle));
        }

        internal void BeginSelectVideoLanguage(int index)
        {
            // Queued like the other requests, so the selection happens on the playback thread.
            BeginInvoke(() => mediaPlayback.TrySelectVideoLanguage(index));
        }

        internal void Run()
        {
            UpdateDuration();
            // The timer belongs to the current dispatcher at Background priority, so queued
            // requests at Normal priority run ahead of ticks.
            updateTimer = new DispatcherTimer(TimeSpan.FromSeconds(0.1), DispatcherPriority.Background, updateTimer_Tick, Dispatcher.CurrentDispatcher);
            updateTimer.Start();
            // Blocks the calling thread until DisposePlayback requests shutdown of this
            // dispatcher.
            Dispatcher.Run();
        }

        internal void SetHardwareAcceleration(bool mode)
        {
            mediaPlayback.TrySetHardwareAcceleration(mode);
        }

        private INMPCMediaTarget CreateMediaTarget(MediaPlayerSetupEventArgs e)
        {
            // The D3D image target receives this object as its rendering callback, so rendered
            // surfaces arrive in RenderSurface.
            return e.TargetType == RenderingTargetType.D3DImage
                ? mediaTargetFactory.CreateMediaTargetByD3DImageRendering(e.WindowHandle, this)
                : mediaTargetFactory.CreateMediaTargetByWindowHandle(e.TargetWindow);
        }

        private INMPCMediaSource CreateMediaSource(MediaPlayerSetupEventArgs e)
        {
            Uri uri = e.Source;
            // Setup already throws on a null source, but this method also checks it itself.
            if(uri == null){
                throw new ArgumentNullException("uri");
            }

            switch (e.SourceType)
            {
                case "NMPC.SourceType.File..{33E82F21-E596-4dce-B21E-9E6E38DCE7A9}":
                    // A file URI is opened locally through a stream adapter. Any other URI of this
                    // type is opened through the URI access factory as a device stream.
                    return uri.IsFile ? CreateLocalFileMediaSource(uri) : CreateDeviceFileMediaSource(uri);
                case "NMPC.SourceType.AudioCD..{99021726-827E-4980-94F7-C56AE66231DE}":
                    return mediaSourceFactory.CreateMediaSourceByUri(uri.LocalPath);
                case "NMPC.SourceType.DVD..{4B4113EC-4603-4b89-BE65-F2DD971D15ED}":
                    if (uri.IsFile)
                    {
                        // trim video_ts from file, since we'll load it as source
                        string path = DefaultPaths.RemoveTrailingSlash(uri.LocalPath); 
                        if (path.EndsWith("/", StringComparison.InvariantCultureIgnoreCase))
                            path = path.Remove(path.Length - 1);
                        if (path.EndsWith("video_ts", StringComparison.InvariantCultureIgnoreCase))
                            path = path.Remove(path.IndexOf("video_ts", StringComparison.InvariantCultureIgnoreCase));
                        INMPCMediaSource source = mediaSourceFactory.CreateMediaSourceByUri(path);

                        if (source == null)
                        {
                            Logger.Error("CreateMediaSource: Can not create the media source from the given URI: " +uri.LocalPath);
                            throw new InvalidOperationException("Can not create the media source from the given URI");
                        }

                        // Direct access is optional: a source without that interface is still
                        // returned, and only an error is logged.
                        var accessMode = source as INMPCGenericDiscSourceDirectAccess;
                        if (accessMode != null)
                        {
                            accessMode.DirectAccess = true;
                        }
                        else
                        {
                            Logger.Error("CreateMediaSource: Can not set the DirectAccess mode");
                        }
                        return source;
                    }
                    else
                    {
                        Logger.Error("CreateMediaSource: Can not create the media source as the URI is not from type file!");
                        throw new InvalidOperationException("URI is not from type file!");
                    }
                case "NMPC.SourceType.BDAV..{A79A4831-AD4B-4974-98B0-36F6A248B85C}":
                    INMPCMediaSource sourceBD = mediaSourceFactory.CreateMediaSourceByUri(uri.LocalPath);
                    if (sourceBD == null)
                    {
                        Logger.Error("CreateMediaSource: Can not create the media source from the given URI: " + uri.LocalPath);
                        throw new InvalidOperationException("Can not create the media source from the given URI");
                    }
                    var accessModeBD = sourceBD as INMPCGenericDiscSourceDirectAccess;
                    if (accessModeBD != null)
                    {
                        accessModeBD.DirectAccess = true;
                    }
                    else
                    {
                        Logger.Error("CreateMediaSource: Can not set the DirectAccess mode");
                    }
                    return sourceBD;
            }
            // Reached by any source type that no case handles.
            throw new InvalidOperationException("Unsupported source type: " + e.SourceType);
        }

        private INMPCMediaSource CreateLocalFileMediaSource(Uri uri)
        {
            // The file is opened read-only. Sharing allows other readers and deletion but not
            // writing while it plays.
            var fileStream = File.Open(uri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
            var streamAdapter = new StreamAdapter(fileStream, uri.LocalPath);

            // The adapter is remembered so ReleaseSource can dispose it after the component shuts
            // down.
            sourceToCleanup = streamAdapter;

            return mediaSourceFactory.CreateMediaSource(uri, streamAdapter);
        }

        private static INMPCMediaSource CreateDeviceFileMediaSource(Uri uri)
        {
            // Both interim COM references are released in the finally block, on success as well as
            // failure, after the source has been created from the stream.
            NMDataServicesLib.INMDSCreateStream createStream = null;
            IStream stream = null;
            try
            {
                createStream = Ellemex.Framework.SmmBasics.UriAccessFactory.OpenUriAs<NMDataServicesLib.INMDSCreateStream>(uri);
                if (createStream != null)
                {
                    stream = createStream.CreateStream();
                    if (stream != null)
                    {
                        return mediaSourceFactory.CreateMediaSourceByStream(stream);
                    }
                }
            }
            finally
            {
                if (stream != null)
                {
                    Marshal.ReleaseComObject(stream);
                }

                if (createStream != null)
                {
                    Marshal.ReleaseComObject(createStream);
                }
            }
            // Null when the URI cannot be opened or yields no stream. MediaPlaybackSetup then
            // skips configuration.
            return null;
        }

        private bool TrySetRenderingModeControl()
        {
            return mediaPlayback.RunControlInterface<INMPCRTRenderingModeControl>(renderingModeControl =>
            {
                // Returns true only if the control interface was found and the lambda ran. The
                // mode list is filled as a side effect.
                renderingModes = GetCurrentRenderingModes(renderingModeControl);
                return true;
            });
        }

        private IEnumerable<string> GetCurrentRenderingModes(INMPCRTRenderingModeControl renderingControl)
        {
            var renderingModes = new List<string>();

            if (renderingControl != null)
            {
                int renderingModeCount = renderingControl.GetRenderingModeCount();
                for (int i = 0; i < renderingModeCount; i++)
                {
                    var currentRenderingMode = renderingControl.GetRenderingModeByIndex(i);
                    // The nonlinear stretch mode is offered only when smart resize is enabled.
                    // Every other mode the control reports is kept.
                    if (isSmartResizeEnabled || currentRenderingMode != "NMPC.RenderingMode.StretchNonlinear..{DC9A548B-DBF6-4303-9E63-722951A2DEE2}")
                    {
                        renderingModes.Add(currentRenderingMode);
                    }
                }
            }

            return renderingModes;
        }

        private void LoadExternalSubpictures(string mediaPath)
        {
            if (!String.IsNullOrEmpty(mediaPath))
            {
                mediaPlayback.RunControlInterface<INMPCRTHandleExternalSubpictures>(
                    handleExternalSubpictures =>
                    {
                        var parentDirectory = new DirectoryInfo(Path.GetDirectoryName(mediaPath));
                        var mediaPathWithoutExtension = Path.GetFileNameWithoutExtension(mediaPath);

                        var subFiles = parentDirectory.GetFiles(String.Format(CultureInfo.CurrentCulture, "{0}*.srt", mediaPathWithoutExtension));
                        var idxFiles = parentDirectory.GetFiles(String.Format(CultureInfo.CurrentCulture, "{0}*.sub", mediaPathWithoutExtension));
                        var subpictureFiles = subFiles.Concat(idxFiles);
                        foreach (var subpictureFile in subpictureFiles)
                        {
                            using (StreamAdapter stream = new StreamAdapter(subpictureFile.OpenRead(), true))
                            {
                                var extension = Path.GetFileNameWithoutExtension(subpictureFile.Name).Replace(mediaPathWithoutExtension, "");
                                try
                                {
                                    handleExternalSubpictures.HandleExternalSubpicturesAddFromStream(stream, extension);
                                }
                                catch (Exception ex)
                                {
                                    if (!ex.IsComException())
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                    });
            }
        }

        public void SelectSubtitle(int index)
        {
            BeginInvoke(() =>
                {
                    // The selection is queued onto the playback thread. Whether it succeeds is not
                    // checked.
                    mediaPlayback.RunControlInterface<INMPCRTElementSelectionProvider>(elementSelectionProvider =>
                        {
                            elementSelectionProvider.TrySelectSubtitle(index);
                        });
                }
            );
        }

        /// <summary>
        /// Stops itself once disposal has cleared the dispatcher field. Otherwise it applies
        /// pending seeks, then speed, then the display size.
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            if (threadDispatcher == null)
            {
                updateTimer.Stop();
                return;
            }
            UpdatePosition();
            UpdateSpeed();

            if (displayArea != null)
            {
                // Sent at most once per change. Clearing the field avoids repeating the call on
                // every tick.
                mediaPlayback.SetDisplayArea(displayArea.Value);
                displayArea = null;
            }
        }

        public void UpdateDuration()
        {
            mediaPlayback.RunControlInterface<INMPCRTSeeking>(seeking =>
            {
                try
                {
                    // Any failure while reading the duration is swallowed, and Duration keeps its
                    // old value.
                    Duration = TimeSpan.FromTicks(seeking.GetDuration());
                }
                catch (Exception)
                {
                }
            });
        }

        private void UpdatePosition()
        {
            mediaPlayback.RunControlInterface<INMPCRTSeeking>(seeking =>
                {
                    // The pending seek is applied before position is read, so Position already
                    // reflects the jump on this tick.
                    if (seekingPosition != null)
                    {
                        seeking.SeekToPosition(seekingPosition.Value);
                        seekingPosition = null;
                    }
                    Duration = TimeSpan.FromTicks(seeking.GetDuration());
                    Position = TimeSpan.FromTicks(seeking.GetCurrentPosition());
                });
        }

        private void UpdateSpeed()
        {
            // The pending request is cleared on every tick, whether or not it was applied. A speed
            // requested while paused is therefore discarded, not deferred.
            if (requestedSpeed != null && !mediaPlayback.IsPaused())
            {
                double requestedPlaybackSpeed = requestedSpeed.Value;
                if (!mediaPlayback.TrySetPlaybackSpeedTo(requestedPlaybackSpeed))
                {
                    Trace.Fail("Not possible to set the speed " + requestedSpeed + ".");
                }
            }
            requestedSpeed = null;
        }

        public void BeginDispose()
        {
            // The exchange lets only the first call see the dispatcher. Later calls do nothing,
            // and all BeginInvoke helpers and the timer stop acting.
            Dispatcher invokeDispatcher = Interlocked.Exchange(ref threadDispatcher, null);
            if (invokeDispatcher != null)
            {
                invokeDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(DisposePlayback));
            }
        }

        private void DisposePlayback()
        {
            // Runs on the playback thread. It stops first, then releases, then asks the loop to
            // end at ApplicationIdle, which lets Run return.
            PlaybackStop();
            ReleaseAllPlaybackResources();
            Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.ApplicationIdle);
        }

        private void PlaybackStop(bool reportTitleChanged = false)
        {
            // Only tries to stop playback. The parameter has no effect.
            mediaPlayback.TryStop();
        }

        internal void ReleaseAllPlaybackResources()
        {
            // The flag belongs to this instance. While it is releasing, a nested call returns
            // without releasing anything, and the released event is not raised for it.
            if (_alreadyReleasing)
            {
                return;
            }

            // The flag is reset in finally, so a failed release does not block later attempts.
            _alreadyReleasing = true;
            try
            {
                ReleaseMediaPlayback();
                ReleaseSource();
            }
            finally
            {
                _alreadyReleasing = false;
            }
            // Raised only after both release steps finish without throwing. A nested call returns
            // early, before this point.
            OnPlaybackResourcesReleased();
        }

        private void ReleaseMediaPlayback()
        {
            try
            {
                // Shutdown errors are swallowed. The field is cleared only when Shutdown returns
                // normally.
                if (mediaPlayback != null)
                {
                    mediaPlayback.Shutdown();
                    mediaPlayback = null;
                }
            }
            catch (Exception)
            {
            }
        }

        private void ReleaseSource()
        {
            try
            {
                if (sourceToCleanup != null)
                {
                    // A disposable source is disposed and a COM source is released. COM exceptions
                    // are swallowed, and any other exception is rethrown.
                    var disposable = sourceToCleanup as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                    else if(Marshal.IsComObject(sourceToCleanup))
                    {
                        Marshal.ReleaseComObject(sourceToCleanup);
                    }
                    sourceToCleanup = null;
                }
            }
            catch (Exception ex)
            {
                 if (!ex.IsComException())
                 {
                     throw;
                 }
            }
        }

        private void BeginInvoke(Action method, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            // The field is copied first, so a concurrent BeginDispose cannot null it between the
            // check and the call.
            Dispatcher dispatcher = threadDispatcher;
            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(priority, method);
            }
        }

        public void BeginInvokeMediaPlayer(Action<NMPCAdvancedMediaPlaybackClass> method, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            Dispatcher dispatcher = threadDispatcher;
            if (dispatcher != null)
            {
                // The lambda reads mediaPlayback when it runs, not when it is queued, so after
                // release the callback receives null.
                dispatcher.BeginInvoke(priority, new Action(() => method(mediaPlayback)));
            }
        }

        public void InvokeMediaPlayer(Action<NMPCAdvancedMediaPlaybackClass> method, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            Dispatcher dispatcher = threadDispatcher;
            if (dispatcher != null)
            {
                // Blocks the caller until the action has run on the playback thread, unless the
                // dispatcher is already gone.
                dispatcher.Invoke(priority, new Action(() => method(mediaPlayback)));
            }
        }

        public void Dispose()
        {
            // Disposal is asynchronous: resources are freed later on the playback thread, not
            // before this returns.
            BeginDispose();
            GC.SuppressFinalize(this);
        }

        public bool GetNonBlockingMode()
        {
            // Of the event-queue members, only PushEvent does anything. This and the other polling
            // members throw NotSupportedException.
            throw new NotSupportedException();
        }

        public bool HasEvents()
        {
            throw new NotSupportedException();
        }

        public INMCFEvent PeekEvent()
        {
            throw new NotSupportedException();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public void PushEvent(INMCFEvent coreEvent)
        {
            // Every incoming event is cast to the named-event interface. Its name string then
            // decides the handling.
            var eventName = ((INMCFNamedEvent)coreEvent).GetName();
            if (eventName == "NMPC.Signal.Complete..{CBE3E365-61C5-45d0-A224-240D357C5136}")
            {
                // With repeat on, completion restarts from zero. Without it, playback pauses and
                // Position is reset to zero at once.
                if (IsRepeatActive && threadDispatcher != null)
                {
                    BeginPlayAgain();
                }
                else
                {
                    BeginPause();
                    Position = TimeSpan.Zero;
                }
                return;
            }

            // With repeat on, these errors only set State to Error and return. A read error then
            // does not set PlaybackError, as it would without repeat.
            if (IsRepeatActive &&
                (eventName == "NMPC.Signal.Error.DiskEjected..{36A11A1C-75A0-4a15-B16D-DE98AE35AD00}" ||
                 eventName == "NMPC.Signal.Error.Read..{5D6A9DB9-FA42-454f-A97B-BF68E2BCFD11}" ||
                 eventName == "NMPC.Signal.Error.UserAbort..{0B7C3DE9-807C-4bcf-82A2-5DBCA0A244B5}"))
            {
                State = MediaPlayerState.Error;
                return;
            }

            switch (eventName)
            {
                case "NMPC.Signal.TrackComplete..{520388C7-A020-4e67-80C6-1D1CA5F8E735}":
                    // CurrentTrack is refreshed from the component after each completed track.
                    mediaPlayback.RunControlInterface<INMPCRTItemSelection>(itemSelection =>
                    {
                        CurrentTrack = itemSelection.GetCurrentSubItem();
                    });
                    break;
                case "NMPC.Signal.Playback.Stop..{968ECE70-8982-4a08-97A3-959C32654F0A}":
                    State = MediaPlayerState.Stopped;
                    break;
                case "NMPC.Signal.Playback.Pause..{563F8DB4-3873-4af1-9C2E-C26E358B65E4}":
                    State = MediaPlayerState.Paused;
                    break;
                case "NMPC.Signal.Playback.Play..{8B571065-6334-4c1d-82AF-46F1C5588053}":
                    State = MediaPlayerState.Playing;
                    break;
                case "NMPC.Signal.Playback.SpeedChanged..{9EFA2512-5EB4-47bc-A0E6-0E73646B8256}":
                    mediaPlayback.RunControlInterface<INMPCRTPlaybackSpeed>(
                        speedControl =>
                        {
                            Speed = speedControl.GetCurrentPlaybackSpeed();
                        });
                    break;
                // Read and unknown errors both map to the corrupt-file error.
                case "NMPC.Signal.Error.Read..{5D6A9DB9-FA42-454f-A97B-BF68E2BCFD11}":
                case "NMPC.Signal.Error.Unknown..{16156207-12D0-472a-922E-0B319ECD67EB}":
                    PlaybackError = PlaybackError.PlaybackRunningFileCorrupt;
                    break;
                case "NMPC.Signal.Error.OutOfVideoMemory..{67A3DAE7-CBF0-4d53-AD3B-40796C3E26E3}":
                    PlaybackError = PlaybackError.PlaybackRunningInsufficientVideoMemory;
                    break;
                case "NMPC.Signal.Playback.Video.SizeChanged..{F857397C-09FF-4b21-A168-2DE0E8B7703A}":
                // These signals are recognised but ignored, so they are not traced as unknown.
                case "NMPC.Signal.Error.UserAbort..{0B7C3DE9-807C-4bcf-82A2-5DBCA0A244B5}":
                case "NMPC.Signal.Error.DiskEjected..{36A11A1C-75A0-4a15-B16D-DE98AE35AD00}":
                case "NMPC.Signal.Error.CopyProtection..{62093C9A-433D-4388-B203-6D7A1D9A4985}":
                case "NMPC.Signal.Error.Macrovision..{BA79583D-68D4-41d0-B9F4-071ADE250EFC}":
                case "NMPC.Signal.Error.ParentalLevel..{D25B15E4-4D9A-4bc6-B739-CD698C0FC2C0}":
                    // NOP
                    break;
                default:
                    // Events with no handling are traced and otherwise ignored.
                    System.Diagnostics.Trace.TraceInformation("Ignored event: " + eventName);
                    break;
            }
        }

        public void SetNonBlockingMode(bool vbNonBLockingMode)
        {
            throw new NotSupportedException();
        }

        public NMCoFoundationLib.INMCFEvent WaitEvent(int nTimeOutMillis)
        {
            throw new NotSupportedException();
        }

        public void RenderSurface(object pSurface)
        {
            // The rendered surface is passed on as the sender, with empty event arguments.
            OnRenderSurface(pSurface, EventArgs.Empty);
        }
    }
}
