/*
 * Paints the MagnetDownArrow resource as a 12 by 9 picture centered horizontally on the given
 * point, with its bottom edge on that point. It draws nothing if the resource is missing or the
 * element isn't a FrameworkElement.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public class MagnetDownArrowAdorner : Adorner
    {
        private UIElement adorneredElement;
        private double left;
        private double top;

        public MagnetDownArrowAdorner(UIElement adorneredElement, double toLeft, double toTop)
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
                var arrow = element.TryFindResource("MagnetDownArrow") as FrameworkElement;                
                if (arrow != null)
                {
                    var visualTopBrush = new VisualBrush(arrow);
                    // For a point (100, 50), the arrow covers x 94 to 106 and y 41 to 50.
                    dc.DrawRectangle(visualTopBrush, null, new Rect(left - 6, top - 9 , 12, 9));               
                }
            }
        }
    }
}
