/*
 * Draws connecting tick lines that snake through a wrapped grid of equally sized items, using the
 * item count, item width and the element's own width to work out rows. Rendering reruns whenever
 * either count or width changes. Once loaded, the element's height follows the extent height of a
 * named scroll viewer, so the lines span the whole scrollable content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SelleVan.Common
{
    public class ExpandLines : FrameworkElement
    {
        /// <summary>
        /// Total number of items laid out in the grid; AffectsRender makes a change trigger
        /// OnRender again.
        /// </summary>
        public static readonly DependencyProperty ItemsCountProperty =
        DependencyProperty.Register("ItemsCount", typeof(int), typeof(ExpandLines), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Width of one item in device-independent units; each grid slot is this plus the 33-unit
        /// left offset.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty =
        DependencyProperty.Register("ItemWidth", typeof(int), typeof(ExpandLines), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        #region Public Members
        public int ItemsCount
        {
            get { return (int)GetValue(ItemsCountProperty); }
            set { SetValue(ItemsCountProperty, value); }
        }

        public int ItemWidth
        {
            get { return (int)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }
        #endregion

        public ExpandLines()
        {
            // The pen must exist before the first OnRender, so it is built here rather than on
            // load.
            this.PickTimeTickBrush();
            this.Loaded += OnLoaded;
            this.SnapsToDevicePixels = true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            DrawLines(dc);
        }

        private void DrawLines(DrawingContext dc)
        {
            const int LEFTOFFSET = 33;
            const int TOPOFFSET = 73;
            const int NEXTLINETOPOFFSET = 162;

            int left = LEFTOFFSET;
            int top = TOPOFFSET;
            // Items per row come from integer division, e.g. ActualWidth 600 and ItemWidth 100
            // give 600 / 133 = 4.
            int perLineIconCount = (int)this.ActualWidth / (ItemWidth + LEFTOFFSET);
            // Returning here avoids dividing by zero below when the element is narrower than one
            // slot, including before layout when ActualWidth is 0.
            if (perLineIconCount == 0) return;
            int lineCount = ItemsCount / perLineIconCount;
            int leftIconCount = ItemsCount % perLineIconCount;
            // A partial last row adds a row: 10 items at 4 per row give 2 full rows plus 2 left
            // over, so 3 rows.
            if (leftIconCount != 0) lineCount++;
            // Right end of a full row; with 4 slots of 133 this is 532, and the connector edge
            // sits at 532 + 33 - 12 = 553.
            int maxLineWidth = perLineIconCount * (LEFTOFFSET + ItemWidth);
            for (int i = 0; i < lineCount; i++)
            {
                // From the second row on, each row starts at x 11 and sits 162 lower. A vertical
                // at x 11 rises 73 units to meet a horizontal that runs back to the right edge.
                // For rows at 73 and 235 this meets at y 162.
                if (i != 0)
                {
                    left = 11;
                    top = top + NEXTLINETOPOFFSET;
                    dc.DrawLine(_tickPen, new Point(left, top - 15 - (TOPOFFSET - 15)), new Point(left, top));
                    dc.DrawLine(_tickPen, new Point(left, top - 15 - (TOPOFFSET - 15)), new Point(maxLineWidth + LEFTOFFSET - 12, top - 15 - (TOPOFFSET - 15)));
                }
                if (i != lineCount - 1)
                {
                    // The right-edge vertical drops 89 units, reaching the y where the next row's
                    // connector starts (73 + 89 = 162).
                    dc.DrawLine(_tickPen, new Point(maxLineWidth + LEFTOFFSET - 12, top), new Point(maxLineWidth + LEFTOFFSET - 12, top + 74 + 15));
                    dc.DrawLine(_tickPen, new Point(left, top), new Point(maxLineWidth + LEFTOFFSET - 12, top));
                }
                else
                {
                    if (leftIconCount != 0)
                    {
                        // A partial last row stops after the last item slot, e.g. 2 leftover items
                        // end at 2 * 133 = 266.
                        dc.DrawLine(_tickPen, new Point(left, top), new Point(leftIconCount * (LEFTOFFSET + ItemWidth), top));
                    }
                    else
                    {
                        dc.DrawLine(_tickPen, new Point(left, top), new Point(maxLineWidth, top));
                    }
                }
            }
        }

        #region "Method"
        /// <summary>
        /// The pen is frozen so it cannot be modified afterwards and can be shared across render
        /// passes.
        /// </summary>
        private void PickTimeTickBrush()
        {
            _tickPen = new Pen(new SolidColorBrush(Color.FromRgb(0x5A, 0x8C, 0xA5)), 1);
            _tickPen.Freeze();
        }
        #endregion

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The name lookup depends on the element's name scope; if the container or scroll view
            // is missing, the height is left unbound.
            FrameworkElement expandTrackContainer = this.FindName("ExpandTrackContainer") as FrameworkElement;
            if (expandTrackContainer != null)
            {
                ScrollViewer expandScrollView = expandTrackContainer.FindChildByName("ExpandScrollView") as ScrollViewer;
                if (expandScrollView != null)
                {
                    // The one-way binding keeps this element as tall as the scroll viewer's
                    // content, so every row of lines stays visible.
                    Binding binding = new Binding("ExtentHeight");
                    binding.Source = expandScrollView;
                    binding.Mode = BindingMode.OneWay;
                    this.SetBinding(FrameworkElement.HeightProperty, binding);
                }
            }
        }

        /// <summary>
        /// Created in the constructor and shared by every line drawn in DrawLines.
        /// </summary>
        private Pen _tickPen;
    }
}
