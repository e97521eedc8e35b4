/*
 * Paints the MagnetUpArrow resource as a 12 by 9 picture centered horizontally on the given point,
 * hanging below it. It draws nothing if the resource is missing or the element isn't a
 * FrameworkElement.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public class MagnetUpArrowAdorner : Adorner
    {
        private UIElement adorneredElement;
        private double left;
        private double top;

        public MagnetUpArrowAdorner(UIElement adorneredElement, double toLeft, double toTop)
            : base(adorneredElement)
        {
            this.IsHitTestVisible = false;
            this.adorneredElement = adorneredElement;
            left = toLeft;
            top = toTop;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var element = this.adorneredElement as FrameworkElement;
            if (element != null)
            {
                var arrow = element.TryFindResource("MagnetUpArrow") as FrameworkElement;                
                if (arrow != null)
                {
                    var visualTopBrush = new VisualBrush(arrow);
                    // For a point (100, 50), the arrow covers x 94 to 106 and y 50 to 59.
                    dc.DrawRectangle(visualTopBrush, null, new Rect(left - 6, top , 12, 9));               
                }
            }
        }
    }
}
