using System.Windows;
using System.Windows.Controls;

namespace SelleVan.Common
{
    /// <summary>
    /// Scroll viewer that scrolls by itself while something is dragged near its left or right edge.
    /// </summary>
    public class DragAutoScrollViewer : ScrollViewer
    {
        private const double EdgeWidth = 20;
        private const double Step = 10;

        public DragAutoScrollViewer()
        {
            AllowDrop = true;
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            base.OnPreviewDragOver(e);
            double x = e.GetPosition(this).X;
            if (x < EdgeWidth)
            {
                ScrollToHorizontalOffset(HorizontalOffset - Step);
            }
            else if (x > ActualWidth - EdgeWidth)
            {
                ScrollToHorizontalOffset(HorizontalOffset + Step);
            }
        }
    }
}
