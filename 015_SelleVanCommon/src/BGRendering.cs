/*
 * Drives an engine-side background rendering object from this object's dispatcher, and reports
 * progress through StateChanged. Start stores the engine and copies the configured codec, folders,
 * size limit, resolution, sensitivity and mode onto it. It then arms a DispatcherTimer whose first
 * tick starts the engine. Later ticks poll segment progress, raising Running each time and
 * Completed at 100 percent, when polling stops. UpdateRegion can be called from any thread: it
 * queues time ranges that the dispatcher merges into one RedoRegion call, which can resume
 * polling. Stop cancels a pending start, halts the timer, stops and drops the engine, and raises
 * Stopped.
 */
namespace SelleVan.Common
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Threading;
    using NEE;

    /// <summary>
    /// Background rendering event argument
    /// </summary>
    public class BGRenderingkEventArgs : EventArgs
    {
        /// <summary>
        /// Constructer
        /// </summary>
        public BGRenderingkEventArgs(BGRenderingState state, int progress)
        {
            this.State = state;
            this.Progress = progress;
        }

        /// <summary>
        /// Gets state
        /// </summary>
        public BGRenderingState State { get; set; }

        /// <summary>
        /// Gets progress (percent)
        /// </summary>
        public int Progress { get; set; }
    }

    /// <summary>
    /// Background rendering
    /// </summary>
    public class BGRendering : DispatcherObject, IDisposable
    {
        /// <summary>
        /// Delay in milliseconds before the first tick starts the engine after Start, and the retry
        /// delay after a COM failure in StartInternal.
        /// </summary>
        private const int reStartPeriod = 2000;
        private INeBackgroundRendering _neRender;
        private DispatcherTimer _timer;
        /// <summary>
        /// When true, the next timer tick starts the engine instead of polling progress; each tick
        /// that acts on it clears it, and so does Stop.
        /// </summary>
        private bool _needReStart;
        /// <summary>
        /// Pending [start, end] pairs added by UpdateRegion on any thread and drained by
        /// UpdateRegionInternal; every access locks the list itself.
        /// </summary>
        private List<long[]> updateRegionInfo = new List<long[]>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BGRendering"/> class
        /// </summary>
        public BGRendering()
        {
            // The clamps write back into the shared configuration, so other readers see the
            // corrected values too; for example a Sensitivity of 70000 becomes 51000 and a
            // RefreshPeriod of 50 becomes 200.
            try
            {
                // Fix boundary
                if (AppSolution.Configuration.BGRendering.RefreshPeriod < 200)
                {
                    // RefreshPeriod is the progress polling interval in milliseconds that
                    // StartInternal gives the timer.
                    AppSolution.Configuration.BGRendering.RefreshPeriod = 200;
                }

                if (AppSolution.Configuration.BGRendering.Sensitivity < 6500)
                {
                    AppSolution.Configuration.BGRendering.Sensitivity = 6500;
                }

                if (AppSolution.Configuration.BGRendering.Sensitivity > 51000)
                {
                    AppSolution.Configuration.BGRendering.Sensitivity = 51000;
                }

                // A DispatcherTimer made with no dispatcher argument uses the current thread's
                // dispatcher, the same one DispatcherObject captured for this instance, so
                // Timer_Tick runs on this object's thread.
                this._timer = new DispatcherTimer();
                this._timer.Tick += this.Timer_Tick;

                // Create directories
                System.IO.Directory.CreateDirectory(AppSolution.Configuration.BGRendering.MainFolder);
            }
            catch (Exception e)
            {
                NVTrace.ErrorOutput("Can not create BGRendering directory: {0}",
                    AppSolution.Configuration.BGRendering.MainFolder);
                NVTrace.ExceptionOutput(e);
            }
        }

        /// <summary>
        /// State change event
        /// </summary>
        public event EventHandler<BGRenderingkEventArgs> StateChanged;

        /// <summary>
        /// Start background rendering and update engine on UI thread
        /// </summary>
        /// <param name="neRender">The engine's background rendering object</param>
        /// <param name="subFolder">Sub folder</param>
        /// <param name="resolution">Resolution information</param>
        public void StartAsync(INeBackgroundRendering neRender, string subFolder, VMDResolution resolution)
        {
            // BeginInvoke queues Start and returns at once, so any exception Start throws surfaces
            // on the dispatcher thread rather than to the caller.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Start(neRender, subFolder, resolution);
            }));
        }

        /// <summary>
        /// Start background rendering and update engine
        /// </summary>
        /// <param name="neRender">The engine's background rendering object</param>
        /// <param name="subFolder">Sub folder</param>
        /// <param name="resolution">Resolution information</param>
        public void Start(INeBackgroundRendering neRender, string subFolder, VMDResolution resolution)
        {
            this.Dispatcher.TryInvoke(new Action(() =>
            {
                // A null engine and a call that is not running on this object's dispatcher are
                // both reported as ArgumentNullException.
                if (null == neRender || this.Dispatcher != Dispatcher.CurrentDispatcher)
                {
                    throw new ArgumentNullException("neRender");
                }

                // Stop runs first, so a previous engine is stopped and released and the timer
                // halted before the new engine replaces it; this also raises Stopped.
                this.Stop();
                this._neRender = neRender;

                // If rendering is disabled, the license limit is not positive, or the mode is
                // Never, the new engine is kept but never started and the timer stays off.
                if (!this.CanDoRender() || !this.CheckNeedRender())
                {
                    return;
                }

                // Settings
                try
                {
                    // Each setting is written only when it differs from the engine's current
                    // value, so unchanged settings cause no property set on the engine.
                    var codec = BGRendering.ConvertToNeCodec(AppSolution.Configuration.BGRendering.Codec);
                    if (this._neRender.Codec != codec)
                    {
                        this._neRender.Codec = codec;
                    }

                    if (this._neRender.MainFolder != AppSolution.Configuration.BGRendering.MainFolder)
                    {
                        this._neRender.MainFolder = AppSolution.Configuration.BGRendering.MainFolder;
                    }

                    if (this._neRender.SubFolder != subFolder)
                    {
                        this._neRender.SubFolder = subFolder;
                    }

                    if (this._neRender.LimitMegas != AppSolution.Configuration.BGRendering.MaxRenderedSize)
                    {
                        this._neRender.LimitMegas = AppSolution.Configuration.BGRendering.MaxRenderedSize;
                    }

                    // Width and height are compared separately; for example, an engine at
                    // 1920x1080 given a 1280x720 resolution receives a new tagSIZE of 1280x720.
                    if (this._neRender.Resolution.cx != resolution.Width || this._neRender.Resolution.cy != resolution.Height)
                    {
                        var size = default(tagSIZE);
                        size.cx = resolution.Width;
                        size.cy = resolution.Height;

                        this._neRender.Resolution = size;
                    }

                    if (this._neRender.Sensitivity != AppSolution.Configuration.BGRendering.Sensitivity)
                    {
                        this._neRender.Sensitivity = AppSolution.Configuration.BGRendering.Sensitivity;
                    }

                    var mode = BGRendering.ConvertToNeMode(AppSolution.Configuration.BGRendering.Mode);
                    if (this._neRender.Mode != mode)
                    {
                        this._neRender.Mode = mode;
                    }

                    // The engine is not started here: after reStartPeriod (2000 ms) Timer_Tick
                    // sees _needReStart and calls StartInternal.
                    this._needReStart = true;
                    this._timer.Interval = new TimeSpan(0, 0, 0, 0, reStartPeriod);
                    this._timer.Start();
                }
                catch (COMException e)
                {
                    // A COM error while applying settings is only logged, leaving the timer
                    // unarmed so the engine never starts; any other exception is logged and
                    // rethrown.
                    NVTrace.ExceptionOutput(e);
                }
                catch (Exception e)
                {
                    NVTrace.ExceptionOutput(e);
                    throw;
                }
            }));
        }

        /// <summary>
        /// Stop and async
        /// </summary>
        public void StopAsync()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Stop();
            }));
        }

        /// <summary>
        /// Stop background rendering
        /// </summary>
        public void Stop()
        {
            this.Dispatcher.TryInvoke(new Action(() =>
            {
                // Clearing the flag means that if the timer later runs again, its ticks poll
                // progress rather than start an engine.
                this._needReStart = false;
                this.StopInternal();
            }));
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Refresh
            if (this._needReStart)
            {
                this._needReStart = false;
                this.StartInternal();
            }
            else
            {
                // In polling mode Running is raised on every tick, including the tick that reaches
                // 100.
                var progress = this.GetProgress();
                this.NotifyStateChanged(BGRenderingState.Running, progress);
                // At 100 percent, Completed follows Running and the timer stops;
                // UpdateRegionInternal can start it again after a region is redone.
                if (100 == progress)
                {
                    this.NotifyStateChanged(BGRenderingState.Completed, progress);
                    this._timer.Stop();
                }
            }
        }

        private void StartInternal()
        {
            try
            {
                // After a successful start the timer switches from reStartPeriod to RefreshPeriod,
                // which is cast to int for the TimeSpan.
                this._neRender.Start(0);
                this.NotifyStateChanged(BGRenderingState.Started, this.GetProgress());
                this._timer.Interval = new TimeSpan(0, 0, 0, 0, (int)AppSolution.Configuration.BGRendering.RefreshPeriod);
                this._timer.Start();
            }
            catch (COMException ex)
            {
                // These two error codes are only traced, and no retry is scheduled; any other COM
                // error sets _needReStart and re-arms the timer, so another start is tried after
                // reStartPeriod.
                if (ex.ErrorCode == -2147220976)
                {
                    NVTrace.TraceOutput("One or more buffers are still active in render.");
                }
                else if (ex.ErrorCode == -2147220969)
                {
                    NVTrace.TraceOutput("No combination of filters could be found to connect the two filters.");
                }
                else
                {
                    this._needReStart = true;
                    this._timer.Interval = new TimeSpan(0, 0, 0, 0, reStartPeriod);
                    this._timer.Start();
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
        }

        private void StopInternal()
        {
            try
            {
                this._timer.Stop();

                // The engine is stopped and cleared only when it is a COM object; otherwise the
                // reference is kept.
                if (null != this._neRender && Marshal.IsComObject(this._neRender))
                {
                    this._neRender.Stop();
                    this._neRender = null;
                }

                // Stopped is raised with progress 0 even when there was no engine to stop.
                this.NotifyStateChanged(BGRenderingState.Stopped, 0);
            }
            catch (Exception e)
            {
                NVTrace.ExceptionOutput(e);
            }
        }

        /// <summary>
        /// Progress is the rendered share of the total duration summed over all segments, with each
        /// segment and the enumerator released after reading. For example, segments 0-100 at
        /// position 50 and 100-300 at position 150 give 100 * 100 / 300 = 33, using integer
        /// truncation. When there is no engine, the result is 100.
        /// </summary>
        private int GetProgress()
        {
            if (null != this._neRender)
            {
                var stopped = false;
                long duration = 0;
                long progressed = 0;
                var enuSegs = this._neRender.EnumSegments;
                enuSegs.Reset();
                while (enuSegs.MoveNext())
                {
                    var seg = enuSegs.Current;
                    if (null != seg)
                    {
                        // Once any segment reports a nonzero RenderingState this stays true, and
                        // only then is the ratio computed; otherwise 100 is returned.
                        stopped = stopped || (0 != seg.RenderingState);
                        duration += seg.EndTime - seg.StartTime;
                        progressed += seg.RenderingPosition - seg.StartTime;

                        Marshal.ReleaseComObject(seg);
                    }
                }

                Marshal.ReleaseComObject(enuSegs);

                if (!stopped)
                {
                    return 100;
                }

                return (int)(progressed * 100 / duration);
            }

            return 100;
        }

        /// <summary>
        /// Update render region by start and duration.
        /// </summary>
        /// <param name="start">The beginning time</param>
        /// <param name="duration">The duration</param>
        public void UpdateRegion(long start, long duration)
        {
            // Requests are ignored while rendering is disabled or unlicensed; the duration becomes
            // an end time, so start 1000 with duration 500 queues [1000, 1500].
            if (!this.CanDoRender())
            {
                return;
            }

            lock (this.updateRegionInfo)
            {
                this.updateRegionInfo.Add(new long[] { start, start + duration });
            }

            // Every call queues a merge, but the first one to run drains all queued entries, and
            // later ones find the list empty and do nothing.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.UpdateRegionInternal();
            }));
        }

        private void UpdateRegionInternal()
        {
            if (!this.CanDoRender())
            {
                return;
            }

            var hasRegion = false;
            // The sentinels make the first entry replace both bounds.
            var region = new long[] { long.MaxValue, long.MinValue };

            lock (this.updateRegionInfo)
            {
                if (this.updateRegionInfo.Count > 0)
                {
                    // The merge keeps one bounding range, gaps included; for example [1000, 1500]
                    // and [3000, 3200] become RedoRegion(1000, 3200).
                    foreach (var items in this.updateRegionInfo)
                    {
                        if (items[0] < region[0])
                        {
                            region[0] = items[0];
                        }

                        if (items[1] > region[1])
                        {
                            region[1] = items[1];
                        }
                    }

                    this.updateRegionInfo.Clear();
                    hasRegion = true;
                }
            }

            if (hasRegion)
            {
                var start = region[0];
                var end = region[1];

                try
                {
                    this._neRender.RedoRegion(start, end);

                    // Polling resumes if the timer stopped at completion, but not while a start is
                    // still pending, since that tick will start the engine itself.
                    if (!this._needReStart && !this._timer.IsEnabled)
                    {
                        this._timer.Start();
                    }
                }
                catch (Exception e)
                {
                    NVTrace.ExceptionOutput(e);
                }
            }
        }

        private static NBR_CODEC ConvertToNeCodec(BGRenderingCodec codec)
        {
            switch (codec)
            {
                case BGRenderingCodec.DV:
                    return NBR_CODEC.NBR_CODEC_DV;
                case BGRenderingCodec.Mpeg2:
                    return NBR_CODEC.NBR_CODEC_MPEG2;
                default:
                    // An unlisted codec falls back to DV.
                    return NBR_CODEC.NBR_CODEC_DV;
            }
        }

        private static NBR_MODE ConvertToNeMode(BGRenderingMode mode)
        {
            switch (mode)
            {
                case BGRenderingMode.Idle:
                    return NBR_MODE.NBR_MODE_IDLE;
                case BGRenderingMode.Always:
                    return NBR_MODE.NBR_MODE_ALWAYS;
                case BGRenderingMode.Never:
                    return NBR_MODE.NBR_MODE_NEVER;
                default:
                    // An unlisted mode falls back to Idle.
                    return NBR_MODE.NBR_MODE_IDLE;
            }
        }

        private bool CanDoRender()
        {
            // Both the configuration switch and a positive license limitation value are required.
            return AppSolution.Configuration.BGRendering.IsEnabled &&
                LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.NVInstantVideoPreview, true, true) > 0;
        }

        private bool CheckNeedRender()
        {
            if (BGRenderingMode.Never == AppSolution.Configuration.BGRendering.Mode)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 触发事件
        /// </summary>
        private void NotifyStateChanged(BGRenderingState state, int progress)
        {
            // Handlers run synchronously on the calling thread, which for timer, Start and Stop
            // paths is this object's dispatcher thread.
            if (null != this.StateChanged)
            {
                this.StateChanged(this, new BGRenderingkEventArgs(state, progress));
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Dispose only calls Stop, which cancels any pending start and stops and drops the
            // engine.
            this.Stop();
        }

        /// <summary>
        /// Create BGRendering
        /// </summary>
        /// <returns>Thew BGRendering instance</returns>
        public static SelleVan.Common.BGRendering CreateBGRendering()
        {
            var dispatcher = DispatcherHelper.CreateDispatcher("NVBGRenderDispather");

            return DispatcherHelper.CreateDispatcherObject<SelleVan.Common.BGRendering>(dispatcher);
        }
    }
}
