/*
 * Draws a horizontal drop marker across a list while items are dragged: a short block at each end
 * joined by a one-pixel line at a stored vertical position. UpdatePosition clamps that position to
 * the element's height and asks the adorner layer to redraw.
 */
using SelleVan.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public class EffectItemDragLineAdorner : Adorner
    {
        private FrameworkElement _adornedElement;
        private Pen _pen;
        private double posY;

        public EffectItemDragLineAdorner(FrameworkElement adornedElement)
            : base(adornedElement)
        {
            _adornedElement = adornedElement;
            // The marker takes no input or hit tests, so drag events pass to the list below.
            this.IsEnabled = false;
            this.Focusable = false;
            this.IsHitTestVisible = false;
            _pen = new Pen(new SolidColorBrush(Color.FromRgb(0x4a, 0x4a, 0x4a)), 1);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The end block is 5 high, centred on posY (posY - 2.5 to posY + 2.5), and 2 wide at x
            // = 10.
            dc.DrawRectangle(_adornedElement.FindResource("ReorderLineLeftHeaderBrush") as Brush, null,
                new Rect(10, posY - 2.5, 2, 5));

            dc.DrawLine(_pen, new Point(12, posY - 0.5), new Point(_adornedElement.ActualWidth - 12, posY - 0.5));

            dc.DrawRectangle(_adornedElement.FindResource("ReorderLineRightHeaderBrush") as Brush, null,
                new Rect(_adornedElement.ActualWidth - 12, posY - 2.5, 2, 5));
        }

        public void UpdatePosition(double posY)
        {
            // Clamps to the adorned height: with height 200, -8 becomes 0 and 250 becomes 200.
            if (posY < 0)
            {
                this.posY = 0;
            }
            else if (posY > _adornedElement.RenderSize.Height)
            {
                this.posY = _adornedElement.RenderSize.Height;
            }
            else
            {
                this.posY = posY;
            }

            AdornerLayer parent = this.Parent as AdornerLayer;
            if (parent != null)
            {
                parent.Update(_adornedElement);
            }
        }
    }
}
