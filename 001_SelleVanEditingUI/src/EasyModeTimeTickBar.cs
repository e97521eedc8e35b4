/*
 * Draws a time ruler above the easy-mode storyboard. Each render walks the video items left to
 * right, adding up their frame durations and on-screen widths. At each item's right edge it draws
 * a short tick labelled with the cumulative time, plus evenly spaced in-between ticks when the
 * item is wide enough. When the music or narration track runs past the video, a final tick and its
 * own in-between ticks cover that overhang. Positions come from the EasyModeConstant width
 * helpers, labels come from CreateTimeText using FrameRate, and the tick x positions are handed to
 * WPF as snapping guidelines after every render.
 */
using SelleVan.Common;
using SelleVan.Editing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public class EasyModeTimeTickBar : FrameworkElement
    {
        /// <summary>
        /// Frames per second, used to turn cumulative frame counts into h/m/s/f labels and as the
        /// minimum spacing, in frames, between in-between ticks; DrawTimeBar draws nothing when it
        /// is zero or negative.
        /// </summary>
        public static readonly DependencyProperty FrameRateProperty =
               DependencyProperty.Register("FrameRate",
                                           typeof(double),
                                           typeof(EasyModeTimeTickBar),
                                           new FrameworkPropertyMetadata(29.97,
                                                                         FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Registered as render-affecting, so a new value triggers OnRender.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
           DependencyProperty.Register("Zoom",
                                        typeof(double),
                                        typeof(EasyModeTimeTickBar),
                                        new FrameworkPropertyMetadata((double)1,
                                                                      FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Height passed to every EasyModeConstant width helper, so item widths and tick positions
        /// scale with it; the default of 0 makes DrawTimeBar return without drawing until a
        /// positive height is set.
        /// </summary>
        public static readonly DependencyProperty EasyModeHeightProperty =
       DependencyProperty.Register("EasyModeHeight",
                                    typeof(double),
                                    typeof(EasyModeTimeTickBar),
                                    new FrameworkPropertyMetadata((double)0,
                                                                  FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Video items whose durations and widths define the main ticks; OnTickPointsChanged moves
        /// the CollectionChanged handler onto each newly assigned collection, so adding or removing
        /// items repaints the bar.
        /// </summary>
        public static readonly DependencyProperty VideoTickPointsProperty =
        DependencyProperty.Register("VideoTickPoints",
                                    typeof(ObservableCollection<TreeViewItemViewModel>),
                                    typeof(EasyModeTimeTickBar),
                                    new UIPropertyMetadata(null, OnTickPointsChanged));

        /// <summary>
        /// Only checked for null before drawing, since the overhang past the video is read from the
        /// current easy-mode model's tracks; replacing or editing the collection still triggers a
        /// repaint.
        /// </summary>
        public static readonly DependencyProperty MusicTickPointsProperty =
      DependencyProperty.Register("MusicTickPoints",
                                  typeof(ObservableCollection<TreeViewItemViewModel>),
                                  typeof(EasyModeTimeTickBar),
                                  new UIPropertyMetadata(null, OnTickPointsChanged));


        /// <summary>
        /// Same role as MusicTickPoints: all three collections must be non-null before anything is
        /// drawn.
        /// </summary>
        public static readonly DependencyProperty NarrationTickPointsProperty =
  DependencyProperty.Register("NarrationTickPoints",
                              typeof(ObservableCollection<TreeViewItemViewModel>),
                              typeof(EasyModeTimeTickBar),
                              new UIPropertyMetadata(null, OnTickPointsChanged));





        /// <summary>
        /// Holds no data used in drawing; because it is render-affecting, flipping its value forces
        /// OnRender to run again.
        /// </summary>
        public static readonly DependencyProperty UpdateLayoutFlagProperty =
         DependencyProperty.Register("UpdateLayoutFlag",
                                     typeof(bool),
                                     typeof(EasyModeTimeTickBar),
                                     new FrameworkPropertyMetadata(false,
                                                                   FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Define the PenBrushProperty DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PenBrushProperty =
                    DependencyProperty.Register("PenBrush",
                                                  typeof(Brush),
                                                  typeof(EasyModeTimeTickBar),
                                                  new PropertyMetadata(Brushes.Black));
        /// <summary>
        ///Define the RenderBrushProperty DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty RenderBrushProperty =
                    DependencyProperty.Register("RenderBrush",
                                                  typeof(Brush),
                                                  typeof(EasyModeTimeTickBar),
                                                  new PropertyMetadata(Brushes.Black));

        protected Pen _tickPen;

        /**
         *  Tick length.
         */
        private const int TICKLINEHEIGHT = 7;
        /**
         *  Tick width.
         */
        protected double _tickPenWidth = 1d;

        /// <summary>
        /// Snapping to device pixels, together with the guidelines DrawTimeBar sets, keeps the
        /// 1-pixel tick lines on whole pixel columns instead of blurred across two.
        /// </summary>
        public EasyModeTimeTickBar() : base()
        {
            this.SnapsToDevicePixels = true;
            PickTimeTickBrush();
        }

        /// <summary>
        /// <see cref="FrameRateProperty" />
        /// </summary>
        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }

        /// <summary>
        /// <see cref="ZoomProperty" />
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }


        public double EasyModeHeight
        {
            get { return (double)GetValue(EasyModeHeightProperty); }
            set { SetValue(EasyModeHeightProperty, value); }
        }

        public ObservableCollection<TreeViewItemViewModel> VideoTickPoints
        {
            get { return (ObservableCollection<TreeViewItemViewModel>)GetValue(VideoTickPointsProperty); }
            set { SetValue(VideoTickPointsProperty, value); }
        }
        public ObservableCollection<TreeViewItemViewModel> MusicTickPoints
        {
            get { return (ObservableCollection<TreeViewItemViewModel>)GetValue(MusicTickPointsProperty); }
            set { SetValue(MusicTickPointsProperty, value); }
        }

        public ObservableCollection<TreeViewItemViewModel> NarrationTickPoints
        {
            get { return (ObservableCollection<TreeViewItemViewModel>)GetValue(NarrationTickPointsProperty); }
            set { SetValue(NarrationTickPointsProperty, value); }
        }

        /// <summary>
        /// Moves the collection-changed subscription from the old collection to the new one;
        /// without the removal, a replaced collection would keep repainting this bar and keep it
        /// referenced. All three tick-point properties share this callback.
        /// </summary>
        private static void OnTickPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bar = d as EasyModeTimeTickBar;
            if (bar != null)
            {
                if (e.OldValue != null)
                {
                    ((ObservableCollection<TreeViewItemViewModel>)e.OldValue).CollectionChanged -= bar.OnTickPointsCollectionChanged;
                }

                if (e.NewValue != null)
                {
                    ((ObservableCollection<TreeViewItemViewModel>)e.NewValue).CollectionChanged += bar.OnTickPointsCollectionChanged;
                }
            }
        }

        /// <summary>
        ///     Whether the layout should be updated before rendering.
        /// </summary>
        public bool UpdateLayoutFlag
        {
            get { return (bool)GetValue(UpdateLayoutFlagProperty); }
            set { SetValue(UpdateLayoutFlagProperty, value); }
        }

        /// <summary>
        ///     <description>Brush used as the default stroke for drawing the time bar.</description>
        /// </summary>
        public Brush PenBrush
        {
            get { return (Brush)GetValue(PenBrushProperty); }
            set { SetValue(PenBrushProperty, value); }
        }

        /// <summary>
        ///     <description>Brush used as the default fill for drawing the time bar.</description>
        ///  </summary>
        public Brush RenderBrush
        {

            get { return (Brush)GetValue(RenderBrushProperty); }
            set { SetValue(RenderBrushProperty, value); }

        }

        /// <summary>
        /// Base rendering runs first, then the ruler is drawn over it.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            DrawTimeBar(dc);
        }

        private void DrawTimeBar(DrawingContext dc)
        {
            // Frame counts cannot be turned into times without a positive rate, so nothing is
            // drawn.
            if (FrameRate <= 0)
            {
                return;
            }
            // Nothing is drawn until all three collections are bound.
            if (VideoTickPoints == null || MusicTickPoints == null || NarrationTickPoints == null)
            {
                return;
            }

            if (EasyModeHeight <= 0) { return; }

            // totalVideoFrame accumulates durations in frames; margin is the x of the current
            // item's right edge; lastMargin is the x of the previous labelled tick, which is the
            // left limit for in-between ticks.
            long totalVideoFrame = 0;
            double margin = 0.0d;
            double lastMargin = 0.0d;
            // Guidelines sit at the centre of the tick pen so each line snaps to a whole pixel.
            double halfWidth = _tickPenWidth / 2;
            DoubleCollection collection = new DoubleCollection();
            // Gap added after every item's width as margin advances, so each item's slot is its
            // width plus this transition-and-margin space.
            double tmpItemMargin = EasyModeConstant.TRANSITION_WIDTH + EasyModeConstant.EASYMODE_ITEM_MARGIN;
            Brush brush = RenderBrush;
            // One pen per render from the current PenBrush, frozen where possible so WPF can skip
            // change tracking while it is reused for every line.
            Pen pen = new Pen(PenBrush, 1);
            if (pen.CanFreeze)
            {
                pen.Freeze();
            }
            // Items are visited in collection order, so both x positions and cumulative times only
            // grow within the loop.
            for (int j = 0; j < VideoTickPoints.Count; j++)
            {
                EasyModeVideoItemViewModel video = VideoTickPoints[j] as EasyModeVideoItemViewModel;
                totalVideoFrame += video.Duration;
                // An empty placeholder takes the minimum item width; if it is the last item (no
                // NextItem) the loop stops and no tick is drawn at its end.
                if (video is EasyModeEmptyVideoItemViewModel)
                {
                    if (video.NextItem == null)
                    {
                        break;
                    }
                    margin += EasyModeConstant.GetMinVideoItemUIWidth(EasyModeHeight) + tmpItemMargin;
                }
                else
                {
                    // Regular items take a width derived from their duration at the current
                    // height.
                    margin += EasyModeConstant.GetVideoItemUIWidth(video.Duration, EasyModeHeight) + tmpItemMargin;
                }
                string strTime = CreateTimeText(totalVideoFrame);
                // CreateTimeText returns an empty string only when every unit is zero (for example
                // 0 frames); then no tick is drawn and lastMargin is not advanced, so the next
                // item's in-between ticks span both items.
                if (!string.IsNullOrEmpty(strTime))
                {
                    collection.Add(margin + halfWidth);
                    // The tick runs from the top down TICKLINEHEIGHT pixels; its label is centred
                    // horizontally on it at y = 10, just below the tick.
                    dc.DrawLine(pen, new Point(margin, 0), new Point(margin, TICKLINEHEIGHT));
                    FormattedText formattedText = new FormattedText(
                                                     strTime,
                                                     CultureInfo.CurrentCulture,
                                                     FlowDirection.LeftToRight,
                                                     new Typeface("Segoe UI"),
                                                     11,
                                                     brush);
                    double xPos = margin - formattedText.Width / 2;
                    dc.DrawText(formattedText, new Point(xPos, 10));

                    double minWidth = EasyModeConstant.GetMinVideoItemUIWidth(EasyModeHeight);
                    // Width of this item's slot without the gap: the distance back to the previous
                    // labelled tick minus tmpItemMargin. tickCount is how many minimum-width items
                    // fit in it, e.g. 250 px with a 50 px minimum gives 5 subdivisions, i.e. 4
                    // in-between ticks.
                    double currentMargin = margin - lastMargin - tmpItemMargin;
                    double tickIntervalCout = currentMargin / minWidth;
                    int tickCount = (int)tickIntervalCout;
                    // Only slots at least twice the minimum width get in-between ticks.
                    if (tickCount > 1)
                    {
                        double tickMittelMargin = (currentMargin) / tickCount;
                        double tickMiddleTime = video.Duration / (double)tickCount;
                        // Subdivisions shorter than one second of frames are widened so that the
                        // count becomes the whole seconds in the item. For example, 150 frames at
                        // 30 fps split 10 ways gives 15 frames each, so tickCount drops to 5 and
                        // each step is 30 frames. An item under one second gives a count of 0, and
                        // then the loop below draws nothing.
                        if (tickMiddleTime < FrameRate)
                        {
                            tickCount = (int)(video.Duration / FrameRate);
                            tickMittelMargin = (currentMargin) / tickCount;
                            tickMiddleTime = video.Duration / (double)tickCount;
                        }

                        // Ticks are placed right to left from the item's end, each one step
                        // earlier in both x and time; times are rounded up to whole frames before
                        // formatting.
                        for (int i = 1; i < tickCount; i++)
                        {
                            double tmpMiddleMargin = margin - i * tickMittelMargin;
                            collection.Add(tmpMiddleMargin + halfWidth);
                            dc.DrawLine(pen, new Point(tmpMiddleMargin, 0), new Point(tmpMiddleMargin, TICKLINEHEIGHT));
                            double tmpMiddleTime = totalVideoFrame - i * tickMiddleTime;
                            strTime = CreateTimeText((long)Math.Ceiling(tmpMiddleTime));
                            formattedText = new FormattedText(
                                                            strTime,
                                                            CultureInfo.CurrentCulture,
                                                            FlowDirection.LeftToRight,
                                                            new Typeface("Segoe UI"),
                                                            11,
                                                            brush);
                            dc.DrawText(formattedText, new Point(tmpMiddleMargin - formattedText.Width / 2, 10));
                        }
                    }
                    // Only labelled ticks move the left limit for the next item's subdivisions.
                    lastMargin = margin;
                }
            }

            // The audio overhang comes from the current easy-mode model held by
            // EditingViewSolution, not from the bound collections.
            EasyModeViewModel tmpModel = EditingViewSolution.EditViewModel.CurrentEasyModel;
            long lastTrackDuration = Math.Max(tmpModel.MusicTrack.Duration, tmpModel.NarrationTrack.Duration);
            // Only when the longer of music and narration ends after the video is a final tick
            // drawn, at the x that GetMarginFromTime gives for that end time.
            if (lastTrackDuration > tmpModel.VideoTrack.Duration)
            {
                string timeText = CreateTimeText(lastTrackDuration);
                double xPos = EasyModeConstant.GetMarginFromTime(lastTrackDuration, EasyModeHeight, false);
                collection.Add(xPos + halfWidth);
                dc.DrawLine(pen, new Point(xPos, 0), new Point(xPos, TICKLINEHEIGHT));
                FormattedText formattedText = new FormattedText(
                                                 timeText,
                                                 CultureInfo.CurrentCulture,
                                                 FlowDirection.LeftToRight,
                                                 new Typeface("Segoe UI"),
                                                 11,
                                                 brush);
                double stringWidth = xPos - formattedText.Width / 2;
                dc.DrawText(formattedText, new Point(stringWidth, 10));

                // The step here includes the item gap, unlike the video loop, and the span runs
                // from the last labelled video tick to the audio end.
                double tmpMinWidth = EasyModeConstant.GetMinVideoItemUIWidth(EasyModeHeight) + tmpItemMargin;
                double tmpCurrentMargin = xPos - lastMargin;
                int tmpTickCount = (int)(tmpCurrentMargin / tmpMinWidth);
                if (tmpTickCount > 1)
                {
                    double tickMittelMargin = (tmpCurrentMargin) / tmpTickCount;
                    // In-between times are spread over the longer audio part beyond the video,
                    // while labels count back from the audio end; the same one-second floor as in
                    // the video loop applies.
                    long lastElementDuration = Math.Max(tmpModel.MusicTrack.BeyondVideoSegmentDuration, tmpModel.NarrationTrack.BeyondVideoSegmentDuration);
                    double tickMiddleTime = (double)lastElementDuration / tmpTickCount;
                    if (tickMiddleTime < FrameRate)
                    {
                        tmpTickCount = (int)(lastElementDuration / FrameRate);
                        tickMittelMargin = (tmpCurrentMargin) / tmpTickCount;
                        tickMiddleTime = (double)lastElementDuration / tmpTickCount;
                    }

                    for (int i = 1; i < tmpTickCount; i++)
                    {
                        double tmpMiddleMargin = xPos - i * tickMittelMargin;
                        collection.Add(tmpMiddleMargin + halfWidth);
                        dc.DrawLine(pen, new Point(tmpMiddleMargin, 0), new Point(tmpMiddleMargin, TICKLINEHEIGHT));

                        double tmpMiddleTime = lastTrackDuration - i * tickMiddleTime;
                        formattedText = new FormattedText(
                                                        CreateTimeText((long)Math.Ceiling(tmpMiddleTime)),
                                                        CultureInfo.CurrentCulture,
                                                        FlowDirection.LeftToRight,
                                                        new Typeface("Segoe UI"),
                                                        11,
                                                        brush);
                        dc.DrawText(formattedText, new Point(tmpMiddleMargin - formattedText.Width / 2, 10));
                    }
                }
            }
            // The collected x positions become the element's vertical snapping guidelines,
            // replacing those of the previous render.
            VisualXSnappingGuidelines = collection;
        }



        private void PickTimeTickBrush()
        {

        }

        /// <summary>
        /// Formats a frame count as hours, minutes, seconds and leftover frames. Whole seconds are
        /// truncated, and the leftover frames are the truncated fractional second times FrameRate.
        /// </summary>
        private string CreateTimeText(long frames)
        {
            double totalSeconds = frames / FrameRate;
            uint valueInSeconds = (uint)(totalSeconds);
            List<uint> timeValues = new List<uint>() { 0, 0, 0, 0 };
            timeValues[0] = valueInSeconds / 3600;
            timeValues[1] = (valueInSeconds % 3600) / 60;
            timeValues[2] = valueInSeconds % 60;
            timeValues[3] = (uint)(((totalSeconds - valueInSeconds)) * FrameRate);
            string strTime = string.Empty;
            // int.MaxValue remains when every unit is zero, so none of the branches below append
            // anything and the result is empty.
            int begIndex = int.MaxValue;
            for (int i = 0; i < timeValues.Capacity; ++i)
            {
                if (timeValues[i] > 0)
                {
                    begIndex = i;
                    break;
                }
            }
            // Units from the first non-zero one down to seconds are written, with zeros in between
            // included, and frames are dropped once any larger unit is non-zero. At 30 fps, 111750
            // frames is 3725 s and gives "1h2m5s", 1950 frames gives "1m5s", and 15 frames gives
            // "15f".
            if (begIndex <= 0)
            {
                strTime = strTime + timeValues[0] + "h";
            }
            if (begIndex <= 1)
            {
                strTime = strTime + timeValues[1] + "m";
            }
            if (begIndex <= 2)
            {
                strTime = strTime + timeValues[2] + "s";
            }
            // Assigned rather than appended: this branch runs only when hours, minutes and seconds
            // are all zero.
            if (begIndex == 3)
            {
                strTime = timeValues[3] + "f";
            }
            return strTime;
        }
        /// <summary>
        /// Any add, remove, move or reset in a bound collection repaints the bar.
        /// </summary>
        private void OnTickPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }
    }
}
