/*
 * A drop marker adorner: the base gets a transparent brush and the given size, then its child is
 * replaced by a gray rectangle of the same size at 30% opacity.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
namespace SelleVan.Common
{
    /// <summary>
    /// 可以通过调整 rectangle 的大小和形状来满足你的需求
    /// 总会嫌通知的那个东西太难看了,现在可以自定义 adorner
    /// </summary>
    public class ListDropAdorner : ListDragAdorner
    {
        public ListDropAdorner(FrameworkElement adornedElement, Size size)
            : base(adornedElement, size, Brushes.Transparent)
        {
            Rectangle rectangle = new Rectangle();
            rectangle.Fill = Brushes.Gray;
            rectangle.Opacity = 0.3;
            rectangle.Width = size.Width;
            rectangle.Height = size.Height;
            // Left out of hit testing, so the rectangle never becomes the element under the
            // pointer during the drag.
            rectangle.IsHitTestVisible = false;
            child = rectangle;
        }
    }
}
