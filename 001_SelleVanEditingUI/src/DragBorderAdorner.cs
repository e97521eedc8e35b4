/*
 * Drag preview that paints the adorned element itself, adding a one-pixel black outline and sizing
 * the rectangle to the element's rendered size rather than its desired size.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class DragBorderAdorner : DragAdorner
    {
        public DragBorderAdorner(UIElement adornedElement, AdornerLayer layer)
            : base(adornedElement, layer)
        {
            _adornRect.StrokeThickness = 1;
            _adornRect.Stroke = Brushes.Black;
            _adornRect.Width = adornedElement.RenderSize.Width;
            _adornRect.Height = adornedElement.RenderSize.Height;
        }
    }
}
