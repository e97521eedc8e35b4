/*
 * Draws the right half of a bracket over an element: a one-pixel gray line down its right edge, to
 * a height fixed at construction, with a small triangle, taken from the element's resources, at
 * its top.
 */
namespace SelleVan.EditingUI
{
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Controls;

    public class RightHalfBracket : Adorner
    {
        private UIElement adorneredElement;
        private double height = 0.0;

        public RightHalfBracket(UIElement adorneredElement, double height)
            : base(adorneredElement)
        {
            // Hit testing is off, so mouse input passes through to the element underneath.
            this.IsHitTestVisible = false;
            this.adorneredElement = adorneredElement;
            this.height = height;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // Only a FrameworkElement has ActualWidth and resource lookup, so nothing is drawn for
            // other elements.
            FrameworkElement ActorElement = adorneredElement as FrameworkElement;

            if (ActorElement != null)
            {
                // TryFindResource returns null rather than throwing when the key is absent; then
                // the triangle is skipped and only the line is drawn.
                var mTopArrowResource = ActorElement.TryFindResource("RightBracketTopTriangle");
                var mTopArrow = mTopArrowResource as FrameworkElement;

                if (mTopArrow != null)
                {
                    VisualBrush vb = new System.Windows.Media.VisualBrush((Visual)mTopArrow);
                    // The 7 by 9 box ends at the right edge: for an element 120 wide it spans x
                    // 113 to 120.
                    dc.DrawRectangle(vb, null, new Rect(ActorElement.ActualWidth - 7, 0, 7, 9));
                }
                // The line runs from y 0 to the constructor's height, not to the element's own
                // height.
                dc.DrawLine(
                    new Pen(
                        new SolidColorBrush(
                           Color.FromRgb(74, 74, 74)
                        )
                        , 1),
                    new Point(ActorElement.ActualWidth, 0),
                    new Point(ActorElement.ActualWidth, height)
                );
            }
        }
    }
}
