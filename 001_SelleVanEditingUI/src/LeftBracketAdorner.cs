/*
 * Draws a left bracket on an element: a gray vertical line at x 0, from the top down to the given
 * height, with the LeftBracketTopTriangle and LeftBracketBottomTriangle resources painted at its
 * ends. A missing resource skips only its triangle, and the height is fixed at construction.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public class LeftBracketAdorner : Adorner
    {
        private UIElement adorneredElement;
        private double height;
        public LeftBracketAdorner(UIElement adorneredElement, double height) : base(adorneredElement)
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
                var topArrow = element.TryFindResource("LeftBracketTopTriangle") as FrameworkElement;
                var bottomArrow = element.TryFindResource("LeftBracketBottomTriangle") as FrameworkElement;
                if (topArrow != null)
                {
                    var visualTopBrush = new VisualBrush(topArrow);
                    // Each triangle fills a 7 by 9 area at x 0, and the bottom one ends where the
                    // line ends, so for height 40 it covers y 31 to 40.
                    dc.DrawRectangle(visualTopBrush, null, new Rect(0, 0, 7, 9));
                }
                dc.DrawLine(new Pen(new SolidColorBrush(Color.FromRgb(74,74,74)), 1), new Point(0, 0), new Point(0, height));
                if (bottomArrow != null)
                {
                    var visualBottomBrush = new VisualBrush(bottomArrow);
                    dc.DrawRectangle(visualBottomBrush, null, new Rect(0, height - 9, 7, 9));
                }
            }
        }				
    }
}
