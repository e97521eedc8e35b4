/*
 * Draws a right bracket on an element: a gray vertical line at x = ActualWidth, from the top down
 * to the given height, with the RightBracketTopTriangle and RightBracketBottomTriangle resources
 * painted at its ends. A missing resource skips only its triangle.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public class RightBracketAdorner : Adorner
    {
        private UIElement adorneredElement;
        private double height;
        public RightBracketAdorner(UIElement adorneredElement, double height) : base(adorneredElement)
        {
            this.IsHitTestVisible = false;
            this.adorneredElement = adorneredElement;
            this.height = height;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var element = this.adorneredElement as FrameworkElement;
            if (element != null)
            {
                var topArrow = element.TryFindResource("RightBracketTopTriangle") as FrameworkElement;
                var bottomArrow = element.TryFindResource("RightBracketBottomTriangle") as FrameworkElement;
                if (topArrow != null)
                {
                    var visualTopBrush = new VisualBrush(topArrow);
                    // The 7 by 9 triangles end at the right edge. ActualWidth is read on each
                    // render, so the bracket follows the element's current width, while the height
                    // stays as passed to the constructor.
                    dc.DrawRectangle(visualTopBrush, null, new Rect(element.ActualWidth - 7, 0, 7, 9));
                }

                dc.DrawLine(new Pen(new SolidColorBrush(Color.FromRgb(74, 74, 74)), 1), new Point(element.ActualWidth, 0), new Point(element.ActualWidth, height));
                if (bottomArrow != null)
                {
                    var visualBottomBrush = new VisualBrush(bottomArrow);
                    dc.DrawRectangle(visualBottomBrush, null, new Rect(element.ActualWidth - 7, height - 9, 7, 9));
                }
            }
        }				
    }
}
