/*
 * Draws an audio waveform for a time span as a left-to-right row of fixed-width tiles
 * (SubWaveFormBoard) in a StackPanel. StartDraw uses the enclosing ScrollViewer's offset and
 * viewport to find the visible pixel range, snaps it to tile edges and maps it onto time. It then
 * rebuilds the tiles and publishes a TimelineActionEvent. Sample data arrives through DrawProcess,
 * which stores it and fills each tile in the range that does not yet report complete data, queuing
 * repaints on the UI thread. Size, load, time and scroll changes restart the cycle, and once every
 * tile is complete the per-tile points are cleared at idle priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;
using System.Windows.Threading;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// 波形图绘制控件
    /// </summary>
    public class WaveformDrawer : ContentControl
    {
        #region Ctor.
        /// <summary>
        /// 构造函数
        /// </summary>
        public WaveformDrawer()
        {
            // The panel is the control's only content. The tile index math assumes tiles start at
            // x=0 and run left to right.
            subBoardContainer = new StackPanel() { Orientation = Orientation.Horizontal };
            this.Content = subBoardContainer;

            // 尺寸变动依然需要检查是否需要绘制
            this.SizeChanged += delegate
            {
                // Size changes before load are ignored; the Loaded handler starts the first draw.
                if (this.IsLoaded)
                    this.StartDraw();
            };

            // The scroll handler is attached on load and detached on unload. A ScrollContainer
            // assigned after Loaded gets no handler until the next load.
            this.Loaded += delegate
            {
                this.StartDraw();

                if (this.ScrollContainer != null)
                {
                    this.ScrollContainer.ScrollChanged += scrollContainerScrollChanged;
                }
            };

            this.Unloaded += delegate
            {
                if (this.ScrollContainer != null)
                {
                    this.ScrollContainer.ScrollChanged -= scrollContainerScrollChanged;
                }
            };
        }

        #endregion
        #region Dependency Properties

        /// <summary>
        /// Optional. When it is null, UpdateInfo treats the whole width as visible. GetViewArea and
        /// GetDrawEndContainer read it without a null check, so it must be set before they are
        /// called.
        /// </summary>
        public static readonly DependencyProperty ScrollContainerProperty =
            DependencyProperty.Register("ScrollContainer", typeof(ScrollViewer), typeof(WaveformDrawer), new UIPropertyMetadata(null));
        /// <summary>
        /// 滚动条容器，可以与视图滚动同步
        /// </summary>
        public ScrollViewer ScrollContainer
        {
            get { return (ScrollViewer)GetValue(ScrollContainerProperty); }
            set { SetValue(ScrollContainerProperty, value); }
        }

        public static readonly DependencyProperty SourcePathProperty =
            DependencyProperty.Register("SourcePath", typeof(string), typeof(WaveformDrawer), new UIPropertyMetadata(null));
        /// <summary>
        /// 数据来源的路径
        /// </summary>
        public string SourcePath
        {
            get { return (string)GetValue(SourcePathProperty); }
            set { SetValue(SourcePathProperty, value); }
        }

        /// <summary>
        /// The default of -1 fails Verify, so nothing is drawn until a non-negative stream id is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty AudioStreamIdProperty =
            DependencyProperty.Register("AudioStreamId", typeof(int), typeof(WaveformDrawer), new UIPropertyMetadata(-1));
        /// <summary>
        /// 源文件中需要制作波形图的音频流Id，可以多段音轨混合
        /// </summary>
        public int AudioStreamId
        {
            get { return (int)GetValue(AudioStreamIdProperty); }
            set { SetValue(AudioStreamIdProperty, value); }
        }

        /// <summary>
        /// Any change restarts StartDraw, the same as StartTime and Duration.
        /// </summary>
        public static readonly DependencyProperty MediaSetDurationProperty =
            DependencyProperty.Register("MediaSetDuration", typeof(long), typeof(WaveformDrawer), new UIPropertyMetadata(0L, OnMediaSetDurationChanged));
        public long MediaSetDuration
        {
            get { return (long)GetValue(MediaSetDurationProperty); }
            set { SetValue(MediaSetDurationProperty, value); }
        }
        private static void OnMediaSetDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaveformDrawer drawer = d as WaveformDrawer;
            if (drawer != null)
            {
                drawer.StartDraw();
            }
        }

        public static readonly DependencyProperty StartTimeProperty =
            DependencyProperty.Register("StartTime", typeof(long), typeof(WaveformDrawer), new UIPropertyMetadata(0L, OnStartTimeChanged));
        /// <summary>
        /// 绘制范围的开始时间点
        /// </summary>
        public long StartTime
        {
            get { return (long)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }
        private static void OnStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaveformDrawer drawer = d as WaveformDrawer;
            if (drawer != null)
            {
                drawer.StartDraw();
            }
        }

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(long), typeof(WaveformDrawer), new UIPropertyMetadata(0L, OnDurationChanged));
        /// <summary>
        /// 绘制启始时间点后的持续时间
        /// </summary>
        public long Duration
        {
            get { return (long)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }
        private static void OnDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaveformDrawer drawer = d as WaveformDrawer;
            if (drawer != null)
            {
                drawer.StartDraw();
            }
        }

        /// <summary>
        /// Read by GetWavePointCount. The default of 0, or any non-positive value, makes that count
        /// the pixel width of the draw range.
        /// </summary>
        public static readonly DependencyProperty DotRateProperty =
            DependencyProperty.Register("DotRate", typeof(double), typeof(WaveformDrawer), new UIPropertyMetadata(0.0));
        /// <summary>
        /// 绘制范围内一个抽样点对应的时间点，开始绘制前赋值
        /// </summary>
        public double DotRate
        {
            get { return (double)GetValue(DotRateProperty); }
            set { SetValue(DotRateProperty, value); }
        }
        #endregion

        #region Public Properties
        
        /// <summary>
        /// 本次制作的绘图ID，不包括MultiVision的范围，当且仅当设定了StartTime与Duration的属性后才有效
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// 子板均匀分配前的绘制范围的StartTime，如果没有设置StartTime与Duration属性，则取映像文件的节目时段
        /// </summary>
        public long FixedStartTime { get; private set; }

        /// <summary>
        /// 子板均匀分配后的绘制范围的Duration，如果没有设置StartTime与Duration属性，则取映像文件的节目时段
        /// </summary>
        public long FixedDuration { get; private set; }

        /// <summary>
        /// 只在绘图开始前调用，判定是否应该绘制
        /// </summary>
        public bool IsShouldDrawRegionDrawed { get; private set; }
        #endregion

        #region True Methods
        /// <summary>
        /// 开始绘图
        /// 限制条件：开始绘图之前，必须先设定StartTime，Duration，AudioStreamId，与SourcePath属性
        /// </summary>
        public void StartDraw()
        {
            // 1.根据设定计算参数
            UpdateInfo();

            // Verify fails on a negative StartTime, Duration or AudioStreamId, or on zero height.
            // In that case the existing tiles are kept and no data is requested.
            if (!Verify())
                return;

            // 2.创建波形图子板，考虑绘制宽度恰好不足1000的情况
            ConstructWaveFormBoard();

            // 3.启动波形数据生成
            StartDrawInternal();
        }

        /// <summary>
        /// 获取最外层容器期望的波形图内容的边界，只在绘图开始前调用
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void GetViewArea(ref double start, ref double end)
        {
            // Runs the same visible-range computation as UpdateInfo, but only writes the ref
            // arguments. If the control is off the viewport or the transform fails, start and end
            // keep the values the caller passed in.
            double scrollOffset = this.ScrollContainer.HorizontalOffset;

            double transformOffset = 0.0;

            try
            {
                // TransformToVisual throws InvalidOperationException when the two elements share
                // no visual ancestor; the method then returns without a result.
                transformOffset = this.TransformToVisual(this.ScrollContainer).Transform(new Point(0.0, 0.0)).X + scrollOffset;
            }
            catch (InvalidOperationException)
            {
                return;
            }

            double viewWidth = this.ScrollContainer.ViewportWidth;

            double drawStartContainer = 0.0;
            double drawEndContainer = 0.0;

            // The control begins to the right of the viewport, so nothing of it is visible.
            if (transformOffset > scrollOffset + viewWidth)
                return;

            drawStartContainer = Math.Max(transformOffset, scrollOffset);

            // The control ends to the left of the viewport.
            if (transformOffset + this.ActualWidth < scrollOffset)
                return;

            drawEndContainer = GetDrawEndContainer();

            // Converts to control coordinates and widens both ends to tile edges, clamped to 0 and
            // ActualWidth.
            double tempStart = drawStartContainer - transformOffset - bufferWidth;
            start = SearchFowardForSubBoardStart(tempStart >= 0.0 ? tempStart : 0.0);

            double tempEnd = drawEndContainer - transformOffset + bufferWidth;
            end = SearchBackForSubBoardEnd(tempEnd <= this.ActualWidth ? tempEnd : this.ActualWidth);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Gate used before any layout or data request; ActualHeight must be positive because tiles
        /// take the control's height.
        /// </summary>
        private bool Verify()
        {
            if (StartTime < 0 || Duration < 0 || AudioStreamId < 0 || this.ActualHeight <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Time span to request for the current draw range, computed in UpdateInfo from the snapped
        /// pixels.
        /// </summary>
        private long startTime;
        private long duration;

        // 记录容器内将要绘制的波形图的边界
        private double drawStart;
        /// <summary>
        /// drawStart and drawDuration are the snapped pixel range in control coordinates. DrawWave
        /// maps wavePoints index 0 to the tile at drawStart.
        /// </summary>
        private double drawDuration;

        /// <summary>
        /// 写入波形图数据
        /// </summary>
        private void DrawWave()
        {
            // 容器边界块对应的块索引
            int index = GetSubBoardStartIndexFrom(drawStart);

            // shift counts tiles from the first one in the range, so sample i of a tile is
            // wavePoints[i + shift*1000]. Example: with drawStart 2000, tile 2 has shift 0 and
            // tile 3 has shift 1, taking samples 1000 to 1999.
            int shift = 0;

            // The end index comes from the range end, and the count check stops at the last
            // existing tile.
            while (index <= GetSubBoardEndIndexFrom(drawStart + drawDuration))
            {
                if (index >= subBoardContainer.Children.Count)
                    break;

                SubWaveFormBoard subBoard = (SubWaveFormBoard)subBoardContainer.Children[index];

                // Tiles that already report complete data are skipped, so repeated progress calls
                // leave them untouched.
                if (!subBoard.IsDataIntact)
                {
                    List<WaveRange> subWavePoints = new List<WaveRange>();
                    
                    for (int i = 0; i < SUBBOARDWIDTH; i++)
                    {
                        // Stops at completedCount, so a partly covered tile gets only the samples
                        // produced so far. It is handled again on a later call while it does not
                        // report complete.
                        if (i + shift * SUBBOARDWIDTH >= completedCount)
                            break;

                        subWavePoints.Add(wavePoints[i + (shift * SUBBOARDWIDTH)]);
                    }

                    subBoard.WavePoints = subWavePoints;

                    // 如果在绘制过程中，手动清除容器，可能导致subBoard所有者已经失效，更新ui的时候可能会报错
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // The repaint is queued at Background priority. If the tiles were rebuilt
                        // in the meantime, the old tile is no longer in the panel and is skipped.
                        if(!subBoardContainer.Children.Contains(subBoard))
                            return;

                        subBoard.InvalidateVisual();
                    }), DispatcherPriority.Background);
                }

                index++;
                shift++;
            }

            // When all tiles report complete data, their points are released at ApplicationIdle,
            // which runs after the repaints queued at Background priority.
            if (DetectWholeBoardDrawFinished())
            {
                // 子板绘制完在清除波形数据，显示绘制的最后一块子板
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    foreach (var obj in subBoardContainer.Children)
                    {
                        ((SubWaveFormBoard)obj).ClearWavePoints();
                    }
                }), DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// 获取当前应绘制的区域的最大x值
        /// </summary>
        /// <returns></returns>
        private double GetDrawEndContainer()
        {
            // Right edge of the visible part, in content coordinates: the smaller of the control's
            // right edge and the viewport's right edge. Returns 0 if the transform fails.
            double scrollOffset = this.ScrollContainer.HorizontalOffset;

            double transformOffset = 0.0;

            try
            {
                transformOffset = this.TransformToVisual(this.ScrollContainer).Transform(new Point(0.0, 0.0)).X + scrollOffset;
            }
            catch (InvalidOperationException)
            {
                return 0.0;
            }

            return Math.Min(transformOffset + this.ActualWidth, scrollOffset + this.ScrollContainer.ViewportWidth);
        }

        /// <summary>
        /// 获取相应坐标所在块的索引
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        private int GetSubBoardStartIndexFrom(double pos)
        {
            // Floor division: x = 2500 lies in tile 2.
            return (int)(pos / SUBBOARDWIDTH);
        }

        private int GetSubBoardEndIndexFrom(double pos)
        {
            // Index of the tile holding the last pixel before pos. 3000 gives 2, 3001 gives 3, and
            // any pos up to 1000, including 0, gives 0.
            int ret = (int)Math.Ceiling(pos / SUBBOARDWIDTH);

            if (ret - 1 <= 0)
                return 0;

            return ret - 1;
        }

        /// <summary>
        /// 构建波形图
        /// </summary>
        private void ConstructWaveFormBoard()
        {
            // All existing tiles are discarded, along with their data; pending repaints for them
            // are skipped by DrawWave's Contains check.
            if (subBoardContainer.Children.Count > 0)
            {
                subBoardContainer.Children.Clear();
            }
            // 创建带有波形图子板
            int boardCount = (int)(this.ActualWidth / SUBBOARDWIDTH);

            // Full 1000-pixel tiles come first, each as tall as the control.
            for (int index = 0; index < boardCount; index++)
            {
                SubWaveFormBoard subBoard = new SubWaveFormBoard();
                subBoard.Width = SUBBOARDWIDTH;
                subBoard.Height = this.ActualHeight;
                subBoardContainer.Children.Add(subBoard);
            }

            double tempWidth = boardCount * SUBBOARDWIDTH;
            // One narrower tile takes the remainder. Example: width 2350 gives two full tiles and
            // one of 350 px; width 800 gives a single 800 px tile.
            if (tempWidth < this.ActualWidth)
            {
                // 需要放置一个没有达到整块大小的剩余部分，就新建一个子板
                SubWaveFormBoard subBoard = new SubWaveFormBoard();
                subBoard.Width = this.ActualWidth - tempWidth;
                subBoard.Height = this.ActualHeight;
                subBoardContainer.Children.Add(subBoard);
            }
        }

        private void StartDrawInternal()
        {
            // No request is made when the inputs are invalid or every tile already holds data;
            // otherwise a DrawWaform timeline action is published.
            if (!Verify())
                return;

            if (DetectWholeBoardDrawFinished())
                return;

            EditingSolution.GetEvent<TimelineActionEvent>().Publish(new TimelineActionEventArgs(TimelineAction.DrawWaform));
        }

        /// <summary>
        /// 向前搜索合适的边界值
        /// </summary>
        /// <param name="start"></param>
        /// <returns></returns>
        private double SearchFowardForSubBoardStart(double start)
        {
            // Rounds down to a tile edge: 2500 becomes 2000.
            return (int)(start / SUBBOARDWIDTH) * SUBBOARDWIDTH;
        }

        /// <summary>
        /// 向后搜索合适的边界值
        /// </summary>
        /// <param name="end"></param>
        /// <returns></returns>
        private double SearchBackForSubBoardEnd(double end)
        {
            // Rounds up to a tile edge, capped at the control width: 2100 becomes 3000, or 2350 if
            // the control is only 2350 wide.
            double ret = Math.Ceiling(end / SUBBOARDWIDTH) * SUBBOARDWIDTH;
            if (ret > this.ActualWidth)
            {
                return this.ActualWidth;
            }

            return ret;
        }

        /// <summary>
        /// Also true when the panel has no tiles.
        /// </summary>
        private bool DetectWholeBoardDrawFinished()
        {
            foreach (var subBoard in subBoardContainer.Children)
            {
                if (!((SubWaveFormBoard)subBoard).IsDataIntact)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 判定当前视口是否绘制完成
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private bool DetectViewSubBoardsFinished(double start, double end)
        {
            // Checks only the tiles that overlap start to end; indexes past the last tile are
            // ignored.
            for (int index = GetSubBoardStartIndexFrom(start); index <= GetSubBoardEndIndexFrom(end); index++)
            {
                if (index >= subBoardContainer.Children.Count)
                    break;

                if (!((subBoardContainer.Children[index] as SubWaveFormBoard).IsDataIntact))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 更新绘图相关信息
        /// </summary>
        public void UpdateInfo()
        {
            // A new ID is created on every call, including calls that return early below.
            Guid guid = Guid.NewGuid();
            this.ID = guid.ToString();

            // The fixed values stay 0 on the early returns below. startTime, duration, drawStart,
            // drawDuration and IsShouldDrawRegionDrawed keep their previous values in those cases.
            FixedStartTime = 0;
            FixedDuration = 0;

            if (!Verify())
                return;

            // The startTime, duration and drawStart values are recomputed whenever the control is
            // visible, even when every tile is complete, since the tiles may be rebuilt right after.
            if (ScrollContainer == null)
            {
                // Without a scroll viewer, the whole width and the full StartTime and Duration
                // span are drawn. FixedStartTime and FixedDuration stay 0, and
                // IsShouldDrawRegionDrawed is not updated.
                startTime = StartTime;
                duration = Duration;
                drawStart = 0;
                drawDuration = this.ActualWidth;
                return;
            }

            double scrollOffset = this.ScrollContainer.HorizontalOffset;

            double transformOffset = 0.0;

            try
            {
                // Control's left edge in the viewer's content coordinates. Example: 200 px right
                // of the viewer's left edge while scrolled by 1500 gives 1700.
                transformOffset = this.TransformToVisual(this.ScrollContainer).Transform(new Point(0.0, 0.0)).X + scrollOffset;
            }
            catch (InvalidOperationException)
            {
                return;
            }

            double viewWidth = ScrollContainer.ViewportWidth;

            double drawStartContainer = 0.0, drawEndContainer = 0.0;

            if (transformOffset > scrollOffset + viewWidth)
                return;

            drawStartContainer = Math.Max(transformOffset, scrollOffset);

            if (transformOffset + this.ActualWidth < scrollOffset)
                return;

            drawEndContainer = GetDrawEndContainer();

            // bufferWidth is 0, so the range starts as the visible part alone before it is snapped
            // to tile edges.
            double start = drawStartContainer - transformOffset - bufferWidth;

            drawStart = SearchFowardForSubBoardStart(start >= 0 ? start : 0);

            double drawEndForSearch = 0;

            double end = drawEndContainer - transformOffset + bufferWidth;
            drawEndForSearch = SearchBackForSubBoardEnd(end <= this.ActualWidth ? end : this.ActualWidth);

            drawDuration = drawEndForSearch - drawStart;

            // The pixel range is mapped linearly onto time. Example: ActualWidth 4000, Duration
            // 80000, StartTime 10000 and range 1000 to 3000 give startTime 30000 and duration
            // 40000.
            startTime = (long)(Duration * drawStart / this.ActualWidth) + StartTime;
            duration = (long)(Duration * drawDuration / this.ActualWidth);

            // 更新相关信息
            FixedStartTime = startTime;
            FixedDuration = duration;

            // Records whether every tile in the snapped range already holds complete data.
            IsShouldDrawRegionDrawed = DetectViewSubBoardsFinished(drawStart, drawEndForSearch);

            return;
        }

        /// <summary>
        /// Tile width in pixels; it is also the number of samples placed in each full tile.
        /// </summary>
        const int SUBBOARDWIDTH = 1000;
        const double bufferWidth = 0.0;

        /// <summary>
        /// 获取开始绘图到结束的抽样点数
        /// </summary>
        /// <returns></returns>
        public double GetWavePointCount()
        {
            // Sample count for the current range. When DotRate is positive it is the time span
            // divided by DotRate, e.g. 40000 / 20 = 2000; otherwise it is one sample per pixel of
            // drawDuration.
            if (DotRate > 0) // 正常民俗档下，文件的DotRate参数值会大于0
            {
                return duration / DotRate;
            }

            // 针对使用ffmpeg进行解码时，由于ffmpeg的dotrate可能存在误差，导致显示音频数据时出现跳跃等问题
            return drawDuration;
        }

        #endregion

        #region Private Members
        /// <summary>
        /// Latest sample array and the number of its samples that are ready. They are written only
        /// on the UI thread by DrawProcess and read by DrawWave.
        /// </summary>
        WaveRange[] wavePoints = null;
        int completedCount = 0;

        /// <summary>
        /// 新的制作进度
        /// </summary>
        public void DrawProcess(WaveformResult result)
        {
            // Runs DrawWave directly on the control's dispatcher thread. From any other thread it
            // uses Invoke, so the caller waits until DrawWave has run.
            if (System.Windows.Threading.Dispatcher.CurrentDispatcher == this.Dispatcher)
            {
                this.wavePoints = result.EntireSampleValues;
                this.completedCount = result.EndSample;
                DrawWave();
            }
            else
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        this.wavePoints = result.EntireSampleValues;
                        this.completedCount = result.EndSample;
                        DrawWave();
                    }));
            }
        }

        // 仅用于启动时提前预置好所有子板
        Panel subBoardContainer;
        #endregion

        #region 滚动条滚动时，开启新任务

        /// <summary>
        /// 滚动条移动时，由于可能同一时间点有多线程运行，此时可能会开启多个线程任务，重复难度较为稳定的波形数据，造成软件卡死，
        /// 此处避免滚动条移动的过程同时启动多个线程，只允许最新的发起的任务开启（移动开始与移动结束）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void scrollContainerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // On scroll, the visible range is recomputed and data requested without rebuilding
            // tiles, so tiles that are already filled keep their data.
            if (this.IsLoaded)
            {
                this.UpdateInfo();
                this.StartDrawInternal();
            }
        }

        #endregion
    }
}
