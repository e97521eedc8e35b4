/*
 * Draws a vertical ruler whose tick spacing follows a scale of InnerValue units over InnerLength
 * pixels. On each render CalScaleValue picks a label step, in multiples of 50 units, that is at
 * least 40 pixels tall. DrawRuler then splits that step into ten minor ticks and draws upward and
 * downward from the zero line at ZeroPointOffset. Labels are rotated so they read bottom to top,
 * and pixel-snapping guidelines are collected for each tick and set on the visual.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace SelleVan.Common
{
    public class VerticalRuler : FrameworkElement
    {
        /// <summary>
        /// All four properties use AffectsRender, so changing any of them reruns OnRender.
        /// </summary>
        public static readonly DependencyProperty ZeroPointOffsetProperty = DependencyProperty.Register("ZeroPointOffset", typeof(double), typeof(VerticalRuler), new FrameworkPropertyMetadata((double)0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty OuterLengthProperty = DependencyProperty.Register("OuterLength", typeof(double), typeof(VerticalRuler), new FrameworkPropertyMetadata((double)0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty InnerLengthProperty = DependencyProperty.Register("InnerLength", typeof(double), typeof(VerticalRuler), new FrameworkPropertyMetadata((double)0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty InnerValueProperty = DependencyProperty.Register("InnerValue", typeof(double), typeof(VerticalRuler), new FrameworkPropertyMetadata((double)0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        private double _renderPenWidth;
        private Pen _renderPenLong;
        private Pen _renderPenShort;
        private Brush _renderBrush;
        /// <summary>
        /// The -90 degree rotation about (0,0) maps a point (x, y) to screen (y, -x), which turns
        /// each label vertical.
        /// </summary>
        private RotateTransform _textTransform = new RotateTransform(-90.0);
        /// <summary>
        /// The smallest minor tick spacing in pixels; a label step must be at least ten times this,
        /// which is 40 pixels.
        /// </summary>
        private const double MinUIScale = 4.0;
        private const int MinTextValue = 50;

        public VerticalRuler()
        {
            _renderPenWidth = 1.0;
            _renderBrush = Brushes.Black;
            _renderPenLong = new Pen(new SolidColorBrush(Color.FromRgb(74, 74, 74)), _renderPenWidth);
            _renderPenShort = new Pen(new SolidColorBrush(Color.FromRgb(180, 180, 180)), _renderPenWidth);
            _textTransform.CenterX = 0;
            _textTransform.CenterY = 0;
            SnapsToDevicePixels = true;
            ClipToBounds = true;
            this.Loaded += new RoutedEventHandler(VerticalRuler_Loaded);
        }

        void VerticalRuler_Loaded(object sender, RoutedEventArgs e)
        {
            // Once frozen, the pens and brush can no longer be changed and are cheaper to render.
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
            // Both start at -1; CalScaleValue leaves them there when InnerLength is 0, and the
            // check below then skips drawing.
            double height = -1.0;
            int value = -1;
            CalScaleValue(ref height, ref value);
            if (height < 0 || value < 0)
                return;
            DrawRuler(dc, height, value);
        }

        private void CalScaleValue(ref double height, ref int value)
        {
            if (InnerLength == 0)
                return;
            // Units per pixel. Example: InnerValue 1000 over InnerLength 500 gives 2. A step of 50
            // units is then 25 pixels, too short, so the loop stops at 100 units, which is 50
            // pixels.
            double ratio = InnerValue / InnerLength;
            int temp_value = -1;
            double temp_height = -1.0;
            //根据最小像素间距计算标尺值
            for (temp_value = MinTextValue; temp_value < int.MaxValue; temp_value += MinTextValue)
            {
                temp_height = temp_value / ratio;
                if (temp_height >= MinUIScale * 10)
                    break;
            }
            height = temp_height;
            value = temp_value;
        }

        private void DrawRuler(DrawingContext dc, double height, int value)
        {
            // Ten minor ticks per labelled step; with height 50 the ticks are 5 pixels apart.
            double itemHeight = height / 10;
            DoubleCollection verticalSnappingGuidelines = SnapsToDevicePixels ? new DoubleCollection() : null;
            DoubleCollection horizontalSnappingGuidelines = SnapsToDevicePixels ? new DoubleCollection() : null;
            // Half the pen width, so a guideline at a line's top edge, y - 0.5, snaps a 1-pixel
            // line onto a single device pixel row.
            double offset = this._renderPenWidth / 2.0;
            //画标尺刻度线
            //负方向
            for (int index = -1; index >= int.MinValue; index--)
            {
                double y = index * itemHeight;
                if (y < -ZeroPointOffset)
                    break;
                // Ticks shorten by 0, 6 or 10 pixels for every tenth, every fifth and the other
                // ticks. C# remainders keep the sign, so -10 % 10 and -5 % 5 are also 0. With
                // ActualWidth 20 a long tick runs from x 2 to 20.
                double width = ActualWidth - 2 - (index % 10 == 0 ? 0 : index % 5 == 0 ? 6 : 10);
                Point point0 = new Point(ActualWidth - width, y + ZeroPointOffset);
                Point point1 = new Point(ActualWidth, y + ZeroPointOffset);
                if (SnapsToDevicePixels)
                {
                    // The collection named vertical gathers y positions and ends up in
                    // VisualYSnappingGuidelines; the horizontal one gathers x positions.
                    verticalSnappingGuidelines.Add(point0.Y - offset);
                    horizontalSnappingGuidelines.Add(point0.X);

                    verticalSnappingGuidelines.Add(point0.Y - offset);
                    horizontalSnappingGuidelines.Add(point1.X + width);
                    horizontalSnappingGuidelines.Add(point1.X + width * 0.75);
                }

                dc.DrawLine(index % 10 == 0 ? _renderPenLong : _renderPenShort, point0, point1);

                if (index % 10 == 0)
                {
                    // Integer division gives the label number: index -10 with value 100 is
                    // labelled -100.
                    string text = ((index / 10) * value).ToString();

                    // With the rotation, this origin lands at screen (0, Y - 1), so the label
                    // starts at the left edge just above its tick and runs upward.
                    Point origin = new Point(-(y + ZeroPointOffset - 1.0), 0.0);
                    var tf = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"),
                        8.0, this._renderBrush);
                    tf.TextAlignment = TextAlignment.Left;
                    dc.PushTransform(this._textTransform);
                    dc.DrawText(tf, new Point(Math.Round(origin.X) + 0.5, Math.Round(origin.Y) + 0.5));
                    dc.Pop();
                }
            }

            //正方向
            for (int index = 0; index <= int.MaxValue; index++)
            {
                double y = index * itemHeight;
                if (y > this.ActualHeight - ZeroPointOffset)
                    break;
                double width = ActualWidth - 2 - (index % 10 == 0 ? 0 : index % 5 == 0 ? 6 : 10);
                Point point0 = new Point(ActualWidth - width, y + ZeroPointOffset);
                Point point1 = new Point(ActualWidth, y + ZeroPointOffset);
              


                if (SnapsToDevicePixels)
                {
                    verticalSnappingGuidelines.Add(point0.Y - offset);
                    horizontalSnappingGuidelines.Add(point0.X);

                    verticalSnappingGuidelines.Add(point0.Y - offset);
                    horizontalSnappingGuidelines.Add(point1.X + width);
                    horizontalSnappingGuidelines.Add(point1.X + width * 0.75);
                }

                dc.DrawLine(index % 10 == 0 ? _renderPenLong : _renderPenShort, point0, point1);

                if (index % 10 == 0)
                {
                    string text = ((index / 10)*value).ToString();

                    Point origin = new Point(Math.Round(-(y + ZeroPointOffset - 1.0)), 0.0);
                    var tf = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"),
                        8.0, this._renderBrush);
                    tf.TextAlignment = TextAlignment.Left;
                    dc.PushTransform(this._textTransform);
                    dc.DrawText(tf, new Point(origin.X + 0.5, origin.Y + 0.5));
                    dc.Pop();
                }
            }

            if (SnapsToDevicePixels)
            {
                // The element's right and bottom edges are added last, and the collections replace
                // the guidelines from the previous render.
                verticalSnappingGuidelines.Add(ActualWidth);
                horizontalSnappingGuidelines.Add(ActualHeight);
                VisualXSnappingGuidelines = horizontalSnappingGuidelines;
                VisualYSnappingGuidelines = verticalSnappingGuidelines;
            }
        }



    }
}
