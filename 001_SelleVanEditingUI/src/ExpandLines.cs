/*
 * Draws a connecting line path behind items laid out in wrapped rows, using one frozen one-pixel
 * pen. The number of items per row comes from how many slots of ItemWidth plus a 33-pixel gap fit
 * in ActualWidth, and setting either dependency property triggers a redraw. Once loaded, the
 * element's Height is bound to the extent height of a named scroll viewer, so the drawing can span
 * the whole scrollable content.
 */
namespace SelleVan.EditingUI
{
    using System.Windows;
using System.Windows.Controls; // WPF controls
    using System.Windows.Media; // Effects, etc...
    using SelleVan.Utilities;
    using SelleVan.Common;
    using System.Windows.Data;


    public class ExpandLines : FrameworkElement                         
    {
        private Pen _tickPen;

        public ExpandLines()
        {
            // The pen is created in the constructor so it exists before the first OnRender.
            this.PickTimeTickBrush();
            this.Loaded += new RoutedEventHandler(this.OnLoaded);

            SnapsToDevicePixels = true;
        }

        public static readonly DependencyProperty ItemsCountProperty =
          DependencyProperty.Register("ItemsCount", typeof(int),
          typeof(ExpandLines), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        public int ItemsCount
        {
            get { return (int)GetValue(ItemsCountProperty); }
            set { SetValue(ItemsCountProperty, value); }
        }

        public static readonly DependencyProperty ItemWidthProperty =
          DependencyProperty.Register("ItemWidth", typeof(int),
          typeof(ExpandLines), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        public int ItemWidth
        {
            get { return (int)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            this.DrawLines(dc);
        }

        private void DrawLines(DrawingContext dc)
        {
            // Trace with ActualWidth 500, ItemWidth 100 and ItemsCount 7: 500 / 133 gives 3 items
            // per row, 7 / 3 gives 2 full rows plus 1 leftover item, so 3 rows, and deepLeft is
            // 399; the row lines sit at y 73, 235 and 397.
            int startLeft = 33;
            int startTop = 73;
            int rowHeight = 162;

            int maxItemsInRow = (int)(this.ActualWidth) / ( ItemWidth + 33 );

            // Returning here also stops the division and modulo below from dividing by zero when
            // not even one slot fits; with ItemsCount 0 the loop simply draws nothing.
            if (maxItemsInRow == 0)
            {
                return;
            }

            int numberOfRows = ItemsCount / maxItemsInRow;
            int leftItemsInRow = ItemsCount % maxItemsInRow;
            if (leftItemsInRow != 0)
            {
                numberOfRows++;
            }

            int deepLeft = maxItemsInRow * (33 + ItemWidth); 

            for (int i = 0; i < numberOfRows; i++)
            {
                // For every row after the first, a vertical is dropped at x=11 from 73 pixels
                // above the row line, and a horizontal runs from there to the right edge, meeting
                // the drop from the previous row (in the trace y=162, which is 73 + 89).
                if (i != 0)
                {
                    startLeft = 11;
                    startTop += rowHeight;
                    dc.DrawLine(this._tickPen, new Point(startLeft, startTop - 15 - 58), new Point(startLeft, startTop));
                    dc.DrawLine(this._tickPen, new Point(startLeft, startTop - 15 - 58), new Point(deepLeft + 21, startTop - 15 - 58));
                }

                // Every row except the last runs its line out to deepLeft + 21 and drops 89 pixels
                // at the right edge, so the lines snake from row to row.
                if (i != numberOfRows - 1)
                {
                    dc.DrawLine(this._tickPen, new Point(deepLeft + 21, startTop), new Point(deepLeft + 21, startTop + 74 + 15));
                    dc.DrawLine(this._tickPen, new Point(startLeft, startTop), new Point(deepLeft + 21, startTop));
                }
                else if (leftItemsInRow != 0)
                {
                    // A partial last row stops under its last item: with 1 leftover item and
                    // ItemWidth 100 the line ends at x=133.
                    dc.DrawLine(this._tickPen, new Point(startLeft, startTop), new Point(leftItemsInRow*(33 + ItemWidth), startTop));
                }
                else
                {
                    dc.DrawLine(this._tickPen, new Point(startLeft, startTop), new Point(deepLeft, startTop));
                }
            }
        }

        private void PickTimeTickBrush()
        {
            this._tickPen = new Pen(new SolidColorBrush(Color.FromRgb(0x5A, 0x8C, 0xA5)), 1.0);
            // Freezing makes the pen unmodifiable, so WPF need not track changes to it while
            // rendering.
            _tickPen.Freeze();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // If either named element is not found, Height stays unbound.
            FrameworkElement parent = this.FindName("ExpandTrackContainer") as FrameworkElement;
            if (parent != null)
            {
                ScrollViewer sv = parent.FindChildByName("ExpandScrollView") as ScrollViewer;
                if (sv != null)
                {
                    Binding heightBinding = new Binding("ExtentHeight");
                    heightBinding.Source = sv;
                    heightBinding.Mode = BindingMode.OneWay;
                    this.SetBinding(HeightProperty, heightBinding);
                }
            }
        }
    }
}
