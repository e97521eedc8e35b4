using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelleVan.Common
{
    /// <summary>
    /// Adorner of the given size drawn over a list element with a background brush; a derived class
    /// puts what it shows in <see cref="child"/>.
    /// </summary>
    public class ListDragAdorner : Adorner
    {
        protected UIElement child;
        private readonly Size _size;
        private readonly Brush _brush;

        public ListDragAdorner(FrameworkElement adornedElement, Size size, Brush brush)
            : base(adornedElement)
        {
            _size = size;
            _brush = brush;
            IsHitTestVisible = false;
        }

        protected override int VisualChildrenCount
        {
            get { return child == null ? 0 : 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (child != null)
            {
                // The derived class sets the field after this constructor, so the child joins the visual tree here.
                if (VisualTreeHelper.GetParent(child) == null)
                {
                    AddVisualChild(child);
                }
                child.Measure(_size);
            }
            return _size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (child != null)
            {
                child.Arrange(new Rect(_size));
            }
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(_brush, null, new Rect(_size));
        }
    }
}
