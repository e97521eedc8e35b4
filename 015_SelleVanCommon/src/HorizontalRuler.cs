/*
 * Draws a horizontal measuring ruler as a WPF element, with ticks growing up from its bottom edge
 * and numeric labels along its top. On each render, OnRender asks CalScaleValue for the pixel
 * spacing and value of labelled ticks, then hands both to DrawRuler, which places ticks outward
 * from ZeroPointOffset in both directions. Every registered property uses AffectsRender, so
 * changing any of them redraws the ruler. The pens and brush are created in the constructor and
 * frozen once the element has loaded.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace SelleVan.Common
{
    public class HorizontalRuler : FrameworkElement
    {
        /// <summary>
        /// X position within the element where the value 0 is drawn; ticks to its left get negative
        /// labels and ticks to its right get positive ones.
        /// </summary>
        public static readonly DependencyProperty ZeroPointOffsetProperty =
            DependencyProperty.Register("ZeroPointOffset",
            typeof(double),
            typeof(HorizontalRuler),
            new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty OuterLengthProperty =
            DependencyProperty.Register("OuterLength",
            typeof(double),
            typeof(HorizontalRuler),
            new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty InnerLengthProperty =
            DependencyProperty.Register("InnerLength",
            typeof(double),
            typeof(HorizontalRuler),
            new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Divided by InnerLength, this gives the value that one unit of width represents.
        /// </summary>
        public static readonly DependencyProperty InnerValueProperty =
           DependencyProperty.Register("InnerValue",
           typeof(double),
           typeof(HorizontalRuler),
           new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 最小放大倍数
        /// </summary>
        const double MinUIScale = 4;

        /// <summary>
        /// 最小文本值
        /// </summary>
        const int MinTextValue = 50;

        /// <summary>
        /// Also sets the half-width offset used to place pixel-snapping guidelines in DrawRuler.
        /// </summary>
        double _renderPenWidth;
        Pen _renderPenLong;
        Pen _renderPenShort;
        Brush _renderBrush;

        public HorizontalRuler()
            : base()
        {
            _renderPenWidth = 1;
            _renderBrush = Brushes.Black;

            // The darker pen draws every tenth (labelled) tick and the lighter pen draws all the
            // others.
            _renderPenLong = new Pen(new SolidColorBrush(Color.FromRgb(74, 74, 74)), _renderPenWidth);
            _renderPenShort = new Pen(new SolidColorBrush(Color.FromRgb(180, 180, 180)), _renderPenWidth);

            this.SnapsToDevicePixels = true;
            this.ClipToBounds = true;

            Loaded += HorizontalRuler_Loaded;
        }

        private void HorizontalRuler_Loaded(object sender, RoutedEventArgs e)
        {
            // Once frozen, these objects can no longer be modified.
            _renderBrush.Freeze();
            _renderPenLong.Freeze();
            _renderPenShort.Freeze();
        }

        public double ZeroPointOffset
        {
            get { return (double)GetValue(ZeroPointOffsetProperty); }
            set { SetValue(ZeroPointOffsetProperty, value); }
        }

        public double OuterLength
        {
            get { return (double)GetValue(OuterLengthProperty); }
            set { SetValue(OuterLengthProperty, value); }
        }

        public double InnerLength
        {
            get { return (double)GetValue(InnerLengthProperty); }
            set { SetValue(InnerLengthProperty, value); }
        }

        public double InnerValue
        {
            get { return (double)GetValue(InnerValueProperty); }
            set { SetValue(InnerValueProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // Both stay at -1 when CalScaleValue returns early because InnerLength is zero, so the
            // check below skips drawing.
            double width = -1;
            int value = -1;
            CalScaleValue(ref width, ref value); // 计算量尺寸及对应的值

            if (width < 0 || value < 0)
            {
                return; // 无法显示
            }

            DrawRuler(dc, width, value); // 画出量尺
        }

        /// <summary>
        /// 计算量的步长
        /// </summary>
        /// <param name="width">量的步长尺寸</param>
        /// <param name="value">量的步长值</param>
        private void CalScaleValue(ref double width, ref int value)
        {
            // Returning here leaves the caller's -1 values untouched, which OnRender treats as
            // nothing to draw.
            if (InnerLength == 0)
            {
                return; // 防止异常
            }

            double scale = InnerValue / InnerLength; // 每单位长度对应的值

            int minValue = -1;
            double minScaleOffset = -1;

            minValue = MinTextValue;
            // Tries label steps of 50, 100, 150 and so on, and stops at the first one whose
            // spacing is at least 40 units, so each of the ten minor steps is at least 4 wide. For
            // example, InnerValue 1000 and InnerLength 500 give a scale of 2: 50 maps to 25 units,
            // which is too narrow, while 100 maps to 50 units and is accepted.
            for (; minValue < Int32.MaxValue; minValue += MinTextValue)
            {
                minScaleOffset = (double)minValue / scale;

                if (minScaleOffset >= MinUIScale * 10)
                {
                    break;
                }
            }

            width = minScaleOffset;
            value = minValue;
        }

        private void DrawRuler(DrawingContext dc, double width, int value)
        {
            // Minor tick spacing: each labelled interval is split into ten steps.
            double step = width / 10;

            DoubleCollection visualXSnappingGuidelines = SnapsToDevicePixels ? new DoubleCollection() : null;
            DoubleCollection visualYSnappingGuidelines = SnapsToDevicePixels ? new DoubleCollection() : null;

            // Guidelines sit half a pen width left of each line, so a line one unit wide lands on
            // whole device pixels.
            double snapPos = _renderPenWidth / 2;

            // Walks left from the tick just before zero and stops once a tick would fall left of
            // the element's left edge.
            for (int i = -1; i >= Int32.MinValue; i--)
            {
                double actualPos = i * step;

                if (actualPos < -ZeroPointOffset)
                {
                    break;
                }

                // Tick length measured up from the bottom edge: every tenth tick is ActualHeight
                // minus 2, every fifth tick is 6 shorter, and the rest are 10 shorter. With
                // ActualHeight 20 that gives 18, 12 and 8.
                double visualHeight = (ActualHeight - 2) - (i % 10 == 0 ? 0 : i % 5 == 0 ? 6 : 10);
                Point point1 = new Point((actualPos + ZeroPointOffset), ActualHeight);
                Point point2 = new Point((actualPos + ZeroPointOffset), ActualHeight - visualHeight);

                if (SnapsToDevicePixels)
                {
                    visualXSnappingGuidelines.Add(point1.X - snapPos);
                    visualYSnappingGuidelines.Add(point2.Y);

                    visualXSnappingGuidelines.Add(point1.X - snapPos);
                    visualYSnappingGuidelines.Add(point1.Y + visualHeight);
                    visualYSnappingGuidelines.Add(point1.Y + visualHeight * 0.75);
                }

                dc.DrawLine(i % 10 == 0 ? _renderPenLong : _renderPenShort, point1, point2);
                if (i % 10 == 0)
                {
                    // Integer division of a negative multiple of ten yields the signed label; for
                    // example, i = -20 with value 100 gives -200.
                    int indexOfInner = (i / 10) * value;
                    string text = (indexOfInner).ToString();
                    // Labels are drawn at the top edge, one unit right of their tick, in 8-point
                    // text.
                    dc.DrawText(
                            new FormattedText(
                                text,
                                System.Globalization.CultureInfo.CurrentCulture,
                                FlowDirection.LeftToRight,
                                new Typeface("Segoe UI"),
                                8,
                                _renderBrush),
                            new Point((actualPos + ZeroPointOffset + 1), 0));
                }
            }

            // Starts at zero so the 0 tick and its label are drawn here, then walks right until a
            // tick would pass the element's right edge.
            for (int i = 0; i <= Int32.MaxValue; i++)
            {
                double actualPos = i * step;
                if (actualPos > ActualWidth - ZeroPointOffset)
                {
                    break;
                }

                double visualHeight = (ActualHeight - 2) - (i % 10 == 0 ? 0 : i % 5 == 0 ? 6 : 10);
                Point point1 = new Point((actualPos + ZeroPointOffset), ActualHeight);
                Point point2 = new Point((actualPos + ZeroPointOffset), ActualHeight - visualHeight);

                if (SnapsToDevicePixels)
                {
                    visualXSnappingGuidelines.Add(point1.X - snapPos);
                    visualYSnappingGuidelines.Add(point1.Y);

                    visualXSnappingGuidelines.Add(point1.X - snapPos);
                    visualYSnappingGuidelines.Add(point2.Y + visualHeight);
                    visualYSnappingGuidelines.Add(point2.Y + visualHeight * 0.75);
                }

                dc.DrawLine(i % 10 == 0 ? _renderPenLong : _renderPenShort, point1, point2);
                if (i % 10 == 0)
                {
                    // For example, i = 30 with value 100 labels the tick 300.
                    string text = ((i / 10) * value).ToString();
                    dc.DrawText(
                            new FormattedText(
                                text,
                                System.Globalization.CultureInfo.CurrentCulture,
                                FlowDirection.LeftToRight,
                                new Typeface("Segoe UI"),
                                8,
                                _renderBrush),
                            new Point((actualPos + ZeroPointOffset + 1), 0));
                }
            }

            // Adds the element's right and bottom edges, then installs the gathered guidelines on
            // the visual so the drawn ticks snap to device pixels.
            if (SnapsToDevicePixels)
            {
                visualXSnappingGuidelines.Add(ActualWidth);
                visualYSnappingGuidelines.Add(ActualHeight);

                VisualXSnappingGuidelines = visualXSnappingGuidelines;
                VisualYSnappingGuidelines = visualYSnappingGuidelines;
            }
        }
    }
}
