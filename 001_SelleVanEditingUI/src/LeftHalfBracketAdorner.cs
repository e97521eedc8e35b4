/*
 * Draws the top half of a left bracket on an element: a gray vertical line at x 0, from y 0 down
 * to the given height, with the LeftBracketTopTriangle resource painted into a 7 by 9 area at the
 * top.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public class LeftHalfBracketAdorner : Adorner
    {
        private UIElement adorneredElement;

        private double height;
        public LeftHalfBracketAdorner(UIElement adorneredElement, double height) : base(adorneredElement)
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
                // TryFindResource yields null when the resource is missing, and then only the line
                // is drawn.
                if (topArrow != null)
                {
                    var visualTopBrush = new VisualBrush(topArrow);
                    dc.DrawRectangle(visualTopBrush, null, new Rect(0, 0, 7, 9));                    
                }
                dc.DrawLine(new Pen(new SolidColorBrush(Color.FromRgb(74,74,74)), 1), new Point(0, 0), new Point(0, height));
            }
        }
    }
}
