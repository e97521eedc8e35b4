/*
 * Draws the tick ruler of the pre-trim dialog: minor ticks at every tick interval, and taller
 * ticks with time labels at multiples of the time interval. Only the visible horizontal range is
 * drawn, and the zero tick is skipped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public class PreTrimTimeTickBar : TimeTickBar
    {
        protected override void DrawTimeBar(DrawingContext dc)
        {
            // A non-positive frame rate or zoom gives no usable spacing, so nothing is drawn.
            if (FrameRate <= 0)
                return;

            if (Zoom <= 0)
                return;

            //first calculating frame count of time show interval
            long timeShowIntervalFrameCount = GetFrameCountOfTimeShowInterval();
            if (timeShowIntervalFrameCount < 0)
                return;

            //calculating frame count of tick show interval
            long tickShowIntervalFrameCount = GetFrameCountOfTickShowInterval(timeShowIntervalFrameCount);
            if (tickShowIntervalFrameCount < 0)
                return;

            var horizontalValues = this.SnapsToDevicePixels ? new DoubleCollection() : null;

            double halfPenWidth = this.tickPenWidth / 2;
            // Pixel spacing is frames × 22 × Zoom, e.g. 5 frames at zoom 2 give 220 pixels.
            double tickShowIntervalPixels = tickShowIntervalFrameCount * 22L * Zoom;

            double actualWidth = this.ActualWidth;

            // Starts at the first tick index at or right of the scroll offset, so ticks to the
            // left are never visited.
            int startingTickIndex = (int)(HorizontalOffset / tickShowIntervalPixels);

            Brush testBrush = RenderBrush;

            Pen tickPen = new Pen(PenBrush, 1);

            if (tickPen.CanFreeze)
                tickPen.Freeze();

            // not drawing the zero ruler, since the ruler seems too-long due to this item being in the middle of the canvas.
            for (int i = startingTickIndex; i <= Int32.MaxValue; i++)
            {
                double x = i * tickShowIntervalPixels;
                long currentFrameCount = i * tickShowIntervalFrameCount;
                if (x == 0)
                    continue;
                
                if (x < HorizontalOffset)
                    continue;

                double actualWidthContainerControl = this.parentContainer != null ? this.parentContainer.ActualWidth : RenderSize.Width;
                // Stops at the first tick beyond the visible container width or the control's own
                // width.
                if (x > (HorizontalOffset + actualWidthContainerControl) || x > actualWidth)
                    break;

                // With a time interval of 25 frames and ticks every 5, frame 25 gets a 7-high
                // labelled tick and frame 30 a 5-high tick.
                double tickHeight = currentFrameCount % timeShowIntervalFrameCount == 0 ? 7 : 5;

                Point startPoint = new Point((int)x, 0);

                if (this.SnapsToDevicePixels)
                {
                    // Guidelines sit at half the pen width past each tick so the lines snap to
                    // device pixels.
                    horizontalValues.Add(startPoint.X + halfPenWidth);
                }

                dc.DrawLine(tickPen, new Point((int)x, 22), new Point((int)x, 22 - tickHeight));

                if (currentFrameCount % timeShowIntervalFrameCount == 0)
                {
                    FormattedText ft = new FormattedText(CreateTimeText(currentFrameCount), System.Globalization.CultureInfo.CurrentCulture,
                        System.Windows.FlowDirection.LeftToRight, new Typeface("Segoe UI"), 8, testBrush);

                    // The label is centred on the tick and placed 3 pixels above its top.
                    dc.DrawText(ft, new Point(x - ft.Width / 2, 22 - tickHeight - ft.Height - 3));
                }
            }

            if (this.SnapsToDevicePixels)
            {
                this.VisualXSnappingGuidelines = horizontalValues;
            }
        }
    }
}
