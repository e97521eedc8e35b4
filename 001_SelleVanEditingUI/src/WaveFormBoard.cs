/*
 * Shows an audio waveform for a time span of a media file by splitting the control's width into
 * 1000-pixel sub-boards hosted in a horizontal StackPanel. StartDraw runs on Loaded, on a size
 * change and on a StartTime or Duration change; it validates the inputs, rebuilds the sub-boards
 * and calls StartDrawInternal, while scrolling the ScrollContainer calls StartDrawInternal alone.
 * StartDrawInternal maps the visible pixel range, widened to whole sub-boards, onto a start time
 * and duration and asks an AudioWaveFetcher for points. Each progress report reaches DrawWave on
 * the UI thread, which copies the delivered points into the matching sub-boards. Once every
 * sub-board holds its data, the fetcher is cancelled and released.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    public class WaveFormBoard : ContentControl
    {
        #region protected variables
        /// <summary>
        /// Pixel range of this board being fetched; with a ScrollContainer it starts on a sub-board
        /// edge.
        /// </summary>
        protected double drawStart = 0;
        protected double drawDuration = 0;
        /// <summary>
        /// Latest point array from the fetcher; completedCount is how many of its entries DrawWave
        /// may read, taken from ProgressPercentage.
        /// </summary>
        protected WaveRange[] wavePoints;
        protected int completedCount = 0;
        #endregion

        #region constants
        /// <summary>
        /// Pixel width of each sub-board, and also the number of wave points each one receives in
        /// DrawWave.
        /// </summary>
        protected const int SUBBOARDWIDTH = 1000;
        #endregion

        #region private variables
        protected Panel subBoardContainer;

        /// <summary>
        /// Time span requested from the fetcher, derived from drawStart and drawDuration in
        /// StartDrawInternal.
        /// </summary>
        private long startTime = 0;
        private long duration = 0;
        private AudioWaveFetcher fetcher;
        
        /// <summary>
        /// Extra pixels added on each side of the visible range before it is snapped to sub-board
        /// edges.
        /// </summary>
        private const double bufferWidth = 0.0;
        #endregion

        public WaveFormBoard()
        {
            subBoardContainer = new StackPanel() { Orientation = Orientation.Horizontal };
            this.Content = subBoardContainer;

            // A resize rebuilds the sub-boards to the new width; before Loaded, the Loaded handler
            // does the first draw.
            this.SizeChanged += delegate(object sender, SizeChangedEventArgs e)
            {
                if (this.IsLoaded)
                {
                    StartDraw();
                }
            };

            this.Loaded += delegate(object sender, RoutedEventArgs e)
            {
                StartDraw();
                if (ScrollContainer != null)
                {
                    // ScrollContainer has to be set by the time Loaded fires, because the scroll
                    // handler is attached only here.
                    ScrollContainer.ScrollChanged += new ScrollChangedEventHandler(scrollContainerScrollChanged);
                }
            };

            this.Unloaded += delegate(object sender, RoutedEventArgs e)
            {
                if (ScrollContainer != null)
                {
                    ScrollContainer.ScrollChanged -= new ScrollChangedEventHandler(scrollContainerScrollChanged);
                }
            };     
        }
        #region dependency properties
        public static readonly DependencyProperty ScrollContainerProperty =
            DependencyProperty.Register("ScrollContainer", typeof(System.Windows.Controls.ScrollViewer),
            typeof(WaveFormBoard), new UIPropertyMetadata(null));

        public System.Windows.Controls.ScrollViewer ScrollContainer
        {
            get { return (System.Windows.Controls.ScrollViewer)GetValue(ScrollContainerProperty); }
            set { SetValue(ScrollContainerProperty, value); }
        }

        public static readonly DependencyProperty SourcePathProperty =
            DependencyProperty.Register("SourcePath", typeof(string), typeof(WaveFormBoard), new UIPropertyMetadata(null));

        public string SourcePath
        {
            get { return (string)GetValue(SourcePathProperty); }
            set { SetValue(SourcePathProperty, value); }
        }

        public static readonly DependencyProperty AudioStreamIdProperty =
            DependencyProperty.Register("AudioStreamId", typeof(int), typeof(WaveFormBoard), new UIPropertyMetadata(-1));

        public int AudioStreamId
        {
            get { return (int)GetValue(AudioStreamIdProperty); }
            set { SetValue(AudioStreamIdProperty, value); }
        }

        public static readonly DependencyProperty MediaSetDurationProperty =
            DependencyProperty.Register("MediaSetDuration", typeof(long), typeof(WaveFormBoard), new UIPropertyMetadata((long)0));

        public long MediaSetDuration
        {
            get { return (long)GetValue(MediaSetDurationProperty); }
            set { SetValue(MediaSetDurationProperty, value); }
        }

        public static readonly DependencyProperty StartTimeProperty =
            DependencyProperty.Register("StartTime", typeof(long), typeof(WaveFormBoard),
            new UIPropertyMetadata((long)0, OnStartTimeChanged));

        public long StartTime
        {
            get { return (long)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        /// <summary>
        /// Changing the time range restarts drawing, and the rebuild replaces the sub-boards so
        /// earlier waveforms are discarded.
        /// </summary>
        private static void OnStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaveFormBoard board = d as WaveFormBoard;
            if (board != null)
            {
                board.StartDraw();
            }
        }

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(long), typeof(WaveFormBoard),
            new UIPropertyMetadata((long)(0), OnDurationChanged));

        public long Duration
        {
            get { return (long)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        private static void OnDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaveFormBoard board = d as WaveFormBoard;
            if (board != null)
            {
                board.StartDraw();
            }
        }

        /// <summary>
        /// When positive, GetWavePointCount requests duration / DotRate points; otherwise it
        /// requests one point per pixel.
        /// </summary>
        public static readonly DependencyProperty DotRateProperty =
            DependencyProperty.Register("DotRate", typeof(double), typeof(WaveFormBoard), new UIPropertyMetadata(0.0));
      
        public double DotRate
        {
            get { return (double)GetValue(DotRateProperty); }
            set { SetValue(DotRateProperty, value); }
        }
        #endregion

        /// <summary>
        /// decide whether start fetcher or not
        /// </summary>
        public void StartDraw()
        {
            if (!Verify())
            {
                return;
            }

            ConstructWaveFormBoard();
            StartDrawInternal();
        }

        /// <summary>
        /// Cancels the fetch and detaches its handler; the next StartDrawInternal that finds
        /// sub-boards without data creates a new fetcher.
        /// </summary>
        public void StopDraw()
        {
            if (fetcher != null)
            {
                fetcher.CancelOperation();
                fetcher.ProgressChanged -= fetcher_ProgressChanged;
                fetcher = null;
            }
        }

        /// <summary>
        /// Right edge of the part to draw, in scroll content coordinates: the smaller of this
        /// board's right edge and the viewport's right edge. It returns 0 when the board and
        /// ScrollContainer share no visual tree, because TransformToVisual then throws.
        /// </summary>
        protected virtual double GetDrawEndContainer()
        {
            double offsetx = ScrollContainer.HorizontalOffset;
            double left;
            try
            {
                // The board's position relative to the viewer plus the scroll offset gives its
                // left edge in content coordinates.
                left = this.TransformToVisual(ScrollContainer).Transform(new Point(0, 0)).X + offsetx;
            }
            catch (System.InvalidOperationException)
            {
                return 0;
            }
            return Math.Min(left + this.ActualWidth, offsetx + ScrollContainer.ViewportWidth);
        }

        /// <summary>
        /// Drawing needs a non-negative time range, an existing source file, a stream id of at
        /// least 0 and a positive height; a null SourcePath fails through File.Exists.
        /// </summary>
        protected virtual bool Verify()
        {
            if (this.StartTime < 0 ||
                this.Duration < 0 ||
                !File.Exists(this.SourcePath) ||
                this.AudioStreamId < 0 ||
                this.ActualHeight <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the sub-boards from drawStart to drawStart + drawDuration, skipping those already
        /// marked intact. The k-th sub-board in that run gets points k×1000 to k×1000+999, cut off
        /// at completedCount, so wavePoints is indexed from drawStart rather than from the board's
        /// left edge. Example: drawStart 2000 and drawDuration 2000 cover sub-boards 2 and 3, which
        /// get points 0–999 and 1000–1999.
        /// </summary>
        protected virtual void DrawWave()
        {
            int boardIndex = GetSubBoardStartIndexFrom(drawStart);
            int index = 0;
            while (boardIndex <= GetSubBoardEndIndexFrom(drawStart + drawDuration))
            {
                if (boardIndex >= subBoardContainer.Children.Count)
                {
                    break;
                }

                SubWaveFormBoard sub = (SubWaveFormBoard)subBoardContainer.Children[boardIndex];
                if (!sub.IsDataIntact)
                {
                    List<WaveRange> subWavePoints = new List<WaveRange>();
                    for (int i = 0; i < SUBBOARDWIDTH && (i + index * SUBBOARDWIDTH) < completedCount; i++)
                    {
                        subWavePoints.Add(wavePoints[i + index * SUBBOARDWIDTH]);
                    }

                    sub.WavePoints = subWavePoints;

                    // The repaint is queued at Background priority; the Contains check drops it if
                    // ConstructWaveFormBoard has replaced the sub-boards in the meantime.
                    this.Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        if (!subBoardContainer.Children.Contains(sub))
                        {
                            return;
                        }

                        sub.InvalidateVisual();

                    }), System.Windows.Threading.DispatcherPriority.Background);
                }

                boardIndex++;
                index++;
            }
            // Once all sub-boards are intact, the point lists are cleared at ApplicationIdle,
            // which runs after the queued Background repaints, and the fetcher is cancelled.
            if (DetectWholeBoardDrawFinished())
            {
                this.Dispatcher.BeginInvoke(new Action(delegate()
                {
                    foreach (SubWaveFormBoard sub in subBoardContainer.Children)
                    {
                        sub.WavePoints = null;
                    }

                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);

                DistroyFetcher();
            }
        }

        /// <summary>
        /// Index of the sub-board containing pixel pos; for example, 2500 gives 2.
        /// </summary>
        protected int GetSubBoardStartIndexFrom(double pos)
        {
            return (int)(pos / SUBBOARDWIDTH);
        }

        /// <summary>
        /// Index of the last sub-board reaching pos: 2500 gives 2, 2000 gives 1, and anything up to
        /// 1000 gives 0.
        /// </summary>
        protected int GetSubBoardEndIndexFrom(double pos)
        {
            int index = (int)Math.Ceiling(pos / SUBBOARDWIDTH);
            if (index - 1 <= 0)
            {
                return 0;
            }

            return index - 1;
        }

        /// <summary>
        /// Also true when there are no sub-boards, which happens when the width is 0.
        /// </summary>
        protected bool DetectWholeBoardDrawFinished()
        {
            foreach (SubWaveFormBoard sub in subBoardContainer.Children)
            {
                if (!sub.IsDataIntact)
                {
                    return false;
                }
            }

            return true;
        }

        #region internal methods
        /// <summary>
        /// Replaces the sub-boards with fresh ones of the current height. A width of 3500 gives
        /// three sub-boards of 1000 pixels and one of 500; a width of 0 gives none.
        /// </summary>
        private void ConstructWaveFormBoard()
        {
            if (subBoardContainer.Children.Count > 0)
            {
                subBoardContainer.Children.Clear();
            }
            
            int boardCount = (int)(this.ActualWidth / SUBBOARDWIDTH);
            for (int i = 0; i < boardCount; i++)
            {
                SubWaveFormBoard board = new SubWaveFormBoard();
                board.Width = SUBBOARDWIDTH;
                board.Height = this.ActualHeight;
                subBoardContainer.Children.Add(board);
            }

            double totalWidth = boardCount * SUBBOARDWIDTH;

            if (totalWidth < this.ActualWidth)
            {
                SubWaveFormBoard board = new SubWaveFormBoard();
                board.Width = this.ActualWidth - totalWidth;
                board.Height = this.ActualHeight;
                subBoardContainer.Children.Add(board);
            }
        }

        /// <summary>
        /// Decides which pixel range still needs data, converts it to a time range, and starts or
        /// reuses the fetcher. It returns early in five cases: Verify fails, everything is drawn
        /// (the fetcher is then also released), the board lies outside the viewport, its position
        /// can't be found, or the visible sub-boards already hold data.
        /// </summary>
        private void StartDrawInternal()
        {
            if (!this.Verify())
            {
                return;
            }

            if (DetectWholeBoardDrawFinished())
            {
                DistroyFetcher();
                return;
            }

            //if there is not scrollcontainer, we could just draw from head to tail
            if (ScrollContainer == null)
            {
                // Without a scroll viewer, the whole width and the whole time range are fetched.
                startTime = StartTime;
                duration = Duration;
                drawStart = 0;
                drawDuration = ActualWidth;
            }
            else
            {
                double offsetx = ScrollContainer.HorizontalOffset;
                double left;
                try
                {
                    left = this.TransformToVisual(ScrollContainer).Transform(new Point(0, 0)).X + offsetx;
                }
                catch (System.InvalidOperationException)
                {
                    return;
                }

                double visibleWidth = ScrollContainer.ViewportWidth;

                double drawStart2 = 0, drawEnd = 0;

                //Get the maximum displayable area in wave form board.
                if (left > offsetx + visibleWidth)
                {
                    return;
                }
                // Left edge of the visible part of this board, in content coordinates.
                drawStart2 = Math.Max(left, offsetx);

                if (left + this.ActualWidth < offsetx)
                {
                    return;
                }
                drawEnd = GetDrawEndContainer();

                // Converted to board-local pixels, clamped at 0 and snapped down to a sub-board
                // edge.
                double tmpDrawStart = drawStart2 - left - bufferWidth;
                drawStart = SearchFowardForSubBoardStart(tmpDrawStart >= 0 ? tmpDrawStart : 0);
                
                double tmpDrawEnd = 0;
                double tmpDrawEnd2 = drawEnd - left + bufferWidth;
                // Board-local end, capped at ActualWidth and snapped up to a sub-board edge or the
                // board's end.
                tmpDrawEnd = SearchBackForSubBoardEnd(tmpDrawEnd2 <= ActualWidth ? tmpDrawEnd2 : ActualWidth);
                drawDuration = tmpDrawEnd - drawStart;
                
                // Pixels map linearly to time across the board: with width 4000 and Duration
                // 40000, drawStart 1000 and drawDuration 2000 give startTime StartTime + 10000 and
                // duration 20000.
                startTime = (long)(Duration * drawStart / ActualWidth) + StartTime;
                duration = (long)(Duration * drawDuration / ActualWidth);

                if (DetectViewSubBoardsFinished(drawStart, tmpDrawEnd))
                {
                    return;
                }
            }

            
            // The fetcher is created once and reused by later scrolls until it is released; each
            // call requests the current range.
            if (fetcher == null)
            {
                fetcher = new AudioWaveFetcher(SourcePath, AudioStreamId, MediaSetDuration);
                fetcher.ProgressChanged += new ProgressChangedEventHandler(fetcher_ProgressChanged);
            }

            fetcher.GetWaveformAsync(startTime, duration, GetWavePointCount());
        }

        /// <summary>
        /// Rounds down to a multiple of SUBBOARDWIDTH; for example, 1200 gives 1000.
        /// </summary>
        private double SearchFowardForSubBoardStart(double start)
        {
            return (int)(start / SUBBOARDWIDTH) * SUBBOARDWIDTH;
        }

        /// <summary>
        /// Rounds up to a multiple of SUBBOARDWIDTH, capped at ActualWidth: 2700 gives 3000, or
        /// 2800 when the board is 2800 wide.
        /// </summary>
        private double SearchBackForSubBoardEnd(double end)
        {
            double end2 = Math.Ceiling(end / SUBBOARDWIDTH) * SUBBOARDWIDTH;
            if (end2 > this.ActualWidth)
            {
                return this.ActualWidth;
            }

            return end2;
        }

        /// <summary>
        /// With DotRate at 0 or below, one point per pixel of drawDuration matches DrawWave's
        /// slicing of SUBBOARDWIDTH points per sub-board.
        /// </summary>
        private double GetWavePointCount()
        {
            if (DotRate > 0)
            {
                return duration / DotRate;
            }

            return drawDuration;
        }

        /// <summary>
        /// True when every existing sub-board overlapping start to end already holds data; indices
        /// past the last sub-board are ignored.
        /// </summary>
        private bool DetectViewSubBoardsFinished(double start, double end)
        {
            for (int i = GetSubBoardStartIndexFrom(start); i <= GetSubBoardEndIndexFrom(end); i++)
            {
                if (i >= subBoardContainer.Children.Count)
                {
                    break;
                }

                if (!(subBoardContainer.Children[i] as SubWaveFormBoard).IsDataIntact)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region event handlers

        /// <summary>
        /// Scrolling only recomputes the fetch range; sub-boards that are already intact keep their
        /// waveforms.
        /// </summary>
        private void scrollContainerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                StartDrawInternal();
            }
        }

        /// <summary>
        /// The point array arrives in UserState and the number of filled entries in
        /// ProgressPercentage. The handling runs on the board's dispatcher, directly when already
        /// on it, otherwise through a blocking Invoke, so the fields and sub-boards are touched
        /// only on the UI thread.
        /// </summary>
        private void fetcher_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (Dispatcher.CurrentDispatcher == this.Dispatcher)
            {
                this.wavePoints = (WaveRange[])e.UserState;
                this.completedCount = e.ProgressPercentage;
                DrawWave();
            }
            else
            {
                this.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        this.wavePoints = (WaveRange[])e.UserState;
                        this.completedCount = e.ProgressPercentage;
                        DrawWave();
                    }));
            }
        }

        /// <summary>
        /// Same teardown as StopDraw; it runs once drawing is complete or nothing is left to draw.
        /// </summary>
        protected void DistroyFetcher()
        {
            if (fetcher != null)
            {
                fetcher.CancelOperation();
                fetcher.ProgressChanged -= fetcher_ProgressChanged;
                fetcher = null;
            }
        }

        #endregion
    }
}
