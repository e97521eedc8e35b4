/*
 * Draws a horizontal time ruler for a frame-based timeline. It draws short ticks at a regular
 * frame spacing and taller, labelled ticks at a coarser spacing, and picks both spacings from
 * FrameRate and Zoom to keep them a minimum number of pixels apart. On Loaded it looks up the
 * enclosing ScrollViewer named TimeBarContainer and repaints whenever that viewer scrolls;
 * HorizontalOffset, Zoom and FrameRate also trigger a repaint through AffectsRender. OnRender
 * calls DrawTimeBar, which picks the label spacing, then a tick spacing that divides it, then
 * walks only the ticks inside the visible span and writes labels through CreateTimeText.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SelleVan.Editing;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class TimeTickBar : FrameworkElement
    {
        #region private variables
        protected Pen tickPen = null;
        protected ScrollViewer parentContainer;

        /// <summary>
        /// Label spacing ladder in seconds, or in minutes or hours once scaled by a power of 60.
        /// GetFrameCountOfTimeShowInterval rounds a required span up to the first entry not below
        /// it, and the first entry is the lower bound of the accepted range.
        /// </summary>
        private List<uint> timeStringShowInterval = new List<uint>() { 1, 2, 5, 10, 20, 30, 60 };

        protected double tickPenWidth = 1.0;
        #endregion 

        #region constants
        /// <summary>
        /// Minimum on-screen gap in pixels between neighbouring ticks, converted to a frame count
        /// by GetFrameCountOfTickShowInterval.
        /// </summary>
        private const double TICK_SHOW_INTERVAL_MIN_WIDTH = 12.0;
        /// <summary>
        /// Minimum on-screen gap in pixels between labelled ticks, converted to a frame count by
        /// GetFrameCountOfTimeShowInterval.
        /// </summary>
        private const double TIME_SHOW_INTERVAL_MIN_WIDTH = 120.0;
        #endregion
        public TimeTickBar():base()
        {
            // The scroll handler is attached in Loaded and detached in Unloaded, so a removed
            // ruler stops receiving ScrollChanged from its parent viewer.
            Loaded += new RoutedEventHandler(TickCanvas_Loaded);
            Unloaded += new RoutedEventHandler(TickCanvas_Unloaded);
            // DrawTimeBar checks this flag again to decide whether to collect X snapping
            // guidelines for the tick lines.
            this.SnapsToDevicePixels = true;
        }
        #region dependency properties
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register("HorizontalOffset",
            typeof(double), typeof(TimeTickBar),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom",
            typeof(double), typeof(TimeTickBar),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public static readonly DependencyProperty FrameRateProperty =
            DependencyProperty.Register("FrameRate",
            typeof(double), typeof(TimeTickBar),
            new FrameworkPropertyMetadata(29.970, FrameworkPropertyMetadataOptions.AffectsRender));

        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }

        public static readonly DependencyProperty RenderBrushProperty =
            DependencyProperty.Register("RenderBrush",
            typeof(Brush), typeof(TimeTickBar),
            new PropertyMetadata(Brushes.Black));

        public Brush RenderBrush
        {
            get { return (Brush)GetValue(RenderBrushProperty); }
            set { SetValue(RenderBrushProperty, value); }
        }

        public static readonly DependencyProperty PenBrushProperty =
            DependencyProperty.Register("PenBrush",
            typeof(Brush), typeof(TimeTickBar),
            new PropertyMetadata(Brushes.Black));

        public Brush PenBrush
        {
            get { return (Brush)GetValue(PenBrushProperty); }
            set { SetValue(PenBrushProperty, value); }
        }
        #endregion
        #region UI elements events
        private void TickCanvas_Unloaded(object sender, RoutedEventArgs e)
        {
            if (parentContainer != null)
            {
                // Removing a newly built delegate works because delegates compare equal when their
                // target and method match.
                parentContainer.ScrollChanged -= new ScrollChangedEventHandler(parentContainer_ScrollChanged);
            }
        }

        private void TickCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            PickTimeTickBrush();

            //Hook ScrollChanged event
            parentContainer = FrameworkElementExtension.FindParentFromName("TimeBarContainer", this) as ScrollViewer;
            // If no viewer named TimeBarContainer is found, the ruler repaints only on property
            // changes, and DrawTimeBar uses its own render width as the visible span.
            if (parentContainer != null)
            {
                parentContainer.ScrollChanged += new ScrollChangedEventHandler(parentContainer_ScrollChanged);
            }
        }

        void parentContainer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // This only invalidates the control; DrawTimeBar recomputes the visible range from
            // HorizontalOffset and the viewer's width.
            this.InvalidateVisual();
        }
        #endregion
        #region Rendering
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            DrawTimeBar(dc);
        }
        /// <summary>
        /// Returns the divisors of uintValue in ascending order. It collects each pair i and
        /// uintValue / i and stops once i passes the shrinking partner bound remainValue, so only
        /// divisors up to about the square root are tested. Example with 30: pairs (1,30), (2,15),
        /// (3,10) and (5,6) are found, then i=6 exceeds the bound of 5, giving 1,2,3,5,6,10,15,30.
        /// Zero gives an empty list.
        /// </summary>
        private static List<uint> CalcCommonFactors(uint uintValue)
        {
            List<uint> list = new List<uint>();
            for (uint remainValue = uintValue, i = 1; remainValue > 0 && i <= remainValue; --remainValue, ++i)
            {
                if (uintValue % i == 0)
                {
                    list.Add(i);
                    uint temp = uintValue / i;
                    // Skips the second copy when i is the square root, for example 2 for the input
                    // 4.
                    if (temp != i)
                    {
                        list.Add(temp);
                    }
                    remainValue = temp;
                }
            }
            list.Sort();
            return list;
        }

        /// <summary>
        /// Returns the frame spacing of labelled ticks. It is one second when that is wide enough,
        /// otherwise a ladder step scaled by a power of 60. Example at 30 fps with a minimum of
        /// 4500 frames: that is 150 seconds, one division by 60 leaves 2.5, which rounds up to 5,
        /// giving 5 × 30 × 60 = 9000 frames (five minutes). DrawTimeBar treats -1 as no match.
        /// </summary>
        protected long GetFrameCountOfTimeShowInterval()
        {
            // Fractional rates are rounded up to whole frames per second, so 29.97 counts as 30.
            uint framesPerSecond = (uint)Math.Ceiling(FrameRate);
            double oneFrameWidth = TimeLineConstant.ONE_FRAME_WIDTH * Zoom;
            long minFrameCount = (long)Math.Ceiling(TIME_SHOW_INTERVAL_MIN_WIDTH / oneFrameWidth);

            //if interval is within 1s, interval is the same as FPS
            if (minFrameCount <= framesPerSecond)
            {
                return framesPerSecond;
            }

            //calc min interval's second count
            uint minSecondCount = (uint)(minFrameCount / framesPerSecond);
            double secondTemp = minSecondCount;
            // Counts how often the seconds can be divided by 60 and stay at least 1: 150 gives 1,
            // and 3600 gives 2 (60, then 1).
            uint countOfPower60 = 0;
            do
            {
                secondTemp /= 60;
                if (secondTemp < 1)
                {
                    break;
                }
                countOfPower60++;
            } while (true);

            double normalizedSecondCount = 0;
            // Starting at that power puts the normalized value between 1 and 60; for example, 3600
            // seconds normalizes to exactly 1 at power 2 and yields one hour.
            for (uint i = countOfPower60; i < uint.MaxValue; i++)
            {
                double power60 = Math.Pow(60, i);
                normalizedSecondCount = minSecondCount / power60;
                if (normalizedSecondCount >= timeStringShowInterval[0] && normalizedSecondCount <= 60)
                {
                    foreach (uint value in timeStringShowInterval)
                    {
                        if (value >= normalizedSecondCount)
                        {
                            return value * framesPerSecond * (long)power60;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Picks the smallest tick spacing of at least 12 pixels that divides the label spacing
        /// evenly, so every label falls on a tick. Below one second it tries divisors of the frame
        /// rate: at 30 fps with a 4-frame minimum, the divisors 1,2,3,5 give 5. Above one second it
        /// tries whole-second divisors of the label span: 9000 frames at 30 fps is 300 s, and with
        /// a 100-frame minimum this gives 4 × 30 = 120 frames. It returns -1 when no divisor is
        /// wide enough.
        /// </summary>
        protected long GetFrameCountOfTickShowInterval(long timeShowInterval)
        {
            uint framesPerSecond = (uint)Math.Ceiling(FrameRate);
            double oneFrameWidth = TimeLineConstant.ONE_FRAME_WIDTH * Zoom;
            long minFrameCount = (long)Math.Ceiling(TICK_SHOW_INTERVAL_MIN_WIDTH / oneFrameWidth);

            //if tick is less frame(within 1s), use some multiple factor of FPS
            if (minFrameCount <= framesPerSecond)
            {
                List<uint> multipleFactors = CalcCommonFactors(framesPerSecond);
                foreach (uint value in multipleFactors)
                {
                    //it would miss some calc result, such as which can't be devided by time interval, etc; no result returns -1
                    if (value >= minFrameCount)
                    {
                        return value;
                    }
                }
            }
            else
            {
                List<uint> multipleFactors = CalcCommonFactors((uint)(timeShowInterval / framesPerSecond));
                foreach (uint value in multipleFactors)
                {
                    //it would miss some calc result, such as which can't be devided by time interval, etc; no result returns -1
                    long temp = value * framesPerSecond;
                    if (temp >= minFrameCount)
                    {
                        return temp;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Formats a frame position as hours, minutes, seconds and remaining frames. Leading zero
        /// units are dropped, zero units after the first non-zero one are kept, and frames appear
        /// only when non-zero. At 30 fps, 45 frames give 1s15f and 9000 frames give 5m0s. Frame 0
        /// leaves every unit zero and gives an empty string.
        /// </summary>
        protected string CreateTimeText(long frames)
        {
            double seconds = frames / FrameRate;
            uint totalSecond = (uint)seconds;

            List<uint> units = new List<uint>() { 0, 0, 0, 0 };

            units[0] = totalSecond / 3600;
            units[1] = totalSecond % 3600 / 60;
            units[2] = totalSecond % 60;
            // Remaining frames are the fractional seconds times FrameRate, truncated.
            units[3] = (uint)((seconds - totalSecond) * FrameRate);

            string timeString = string.Empty;

            int firstNotZeroUnitIndex = int.MaxValue;
            // The list was filled with four items, so Capacity here covers exactly the four units.
            for (int i = 0; i < units.Capacity; i++)
            {
                if (units[i] > 0)
                {
                    firstNotZeroUnitIndex = i;
                    break;
                }
            }

            if (firstNotZeroUnitIndex <= 0)
            {
                timeString += units[0].ToString() + "h";
            }
            if (firstNotZeroUnitIndex <= 1)
            {
                timeString += units[1].ToString() + "m";
            }
            if (firstNotZeroUnitIndex <= 2)
            {
                timeString += units[2].ToString() + "s";
            }
            if (firstNotZeroUnitIndex <= 3 && units[3] != 0)
            {
                timeString += units[3].ToString() + "f";
            }
            return timeString;
        }
        /// <summary>
        /// Draws nothing when either spacing can't be found. Otherwise it draws ticks from the
        /// first index at the scroll offset up to the visible right edge, then applies the
        /// collected guidelines.
        /// </summary>
        protected virtual void DrawTimeBar(DrawingContext dc)
        {
            // Guards the divisions by FrameRate and by the frame width derived from Zoom.
            if (FrameRate <= 0 || Zoom <= 0)
            {
                return;
            }

            long timeShowInterval = GetFrameCountOfTimeShowInterval();
            if (timeShowInterval < 0)
            {
                return;
            }

            long tickShowInterval = GetFrameCountOfTickShowInterval(timeShowInterval);
            if (tickShowInterval < 0)
            {
                return;
            }

            DoubleCollection guidelines = SnapsToDevicePixels ? new DoubleCollection() : null;
            // Half the pen width is added to each guideline; with the width of 1 this is 0.5.
            double pixelOffset = tickPenWidth / 2;

            //tick display interval in screen
            double tickDisplayInterval = tickShowInterval * TimeLineConstant.ONE_FRAME_WIDTH * Zoom;

            double displayWidth = this.ActualWidth;

            // First tick index at or left of the scroll offset. For example, offset 250 with
            // 40-pixel ticks starts at index 6 (x=240), which the loop then skips because it lies
            // left of the offset.
            int tickStartIndex = (int)(HorizontalOffset / tickDisplayInterval);

            Brush textBrush = RenderBrush;
            Pen tickPen = new Pen(PenBrush, 1.0);
            if (tickPen.CanFreeze)
            {
                tickPen.Freeze();
            }

            // Runs until a tick passes the right edge of the visible span or of the element; the
            // tick at x=0 is never drawn.
            for (int i = tickStartIndex; i <= int.MaxValue; i++)
            {
                double tickx = i * tickDisplayInterval;
                long tickFrameCount = i * tickShowInterval;

                if (tickx == 0 || tickx < HorizontalOffset)
                {
                    continue;
                }

                // The visible width comes from the parent viewer when one was found, otherwise
                // from this element's own size.
                double visibleWidth = parentContainer != null ? parentContainer.ActualWidth : this.RenderSize.Width;
                if (tickx > (HorizontalOffset + visibleWidth) || tickx > displayWidth)
                {
                    break;
                }

                //Draw ticks
                double tickHeight = (tickFrameCount % timeShowInterval == 0) ? 7 : 3;
                // Ticks at multiples of the label spacing are 7 units tall, others 3; X is
                // truncated to a whole pixel.
                Point tickStartPointer = new Point((int)tickx, 0);
                Point tickEndPointer = new Point((int)tickx, tickHeight);

                if (this.SnapsToDevicePixels)
                {
                    guidelines.Add(tickStartPointer.X + pixelOffset);
                }
                dc.DrawLine(tickPen, new Point((int)tickx, 0), new Point((int)tickx, tickHeight));

                if (tickFrameCount % timeShowInterval == 0)
                {
                    string text = CreateTimeText(tickFrameCount);
                    FormattedText timeText = new FormattedText(text, 
                        System.Globalization.CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight, 
                        new Typeface("Segoe UI"), 
                        11, 
                        textBrush);

                    // The label is centered on its tick and placed just below the tallest tick.
                    dc.DrawText(timeText, new Point(tickx - (timeText.Width / 2), 10));
                }
            }

            if (this.SnapsToDevicePixels)
            {
                // Guidelines are assigned once, after every drawn tick has added its X.
                this.VisualXSnappingGuidelines = guidelines;
            }
        }

        #endregion
        #region internal methods

        private void PickTimeTickBrush()
        {
            tickPen = new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4A4A4A")), tickPenWidth);
            tickPen.Freeze();
        }
        #endregion
    }
}
