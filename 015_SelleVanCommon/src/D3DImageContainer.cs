namespace SelleVan.Common
{
    using System;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// D3DImageContainer
    /// </summary>
    public class D3DImageContainer : FrameworkElement
    {
        /// <summary>
        /// Gets image
        /// </summary>
        public Image VideoImage { get; private set; }

        /// <summary>
        /// Constructer
        /// </summary>
        public D3DImageContainer()
        {
            VideoImage = new Image();

            // The Image has to be registered as a visual child, and VisualChildrenCount and
            // GetVisualChild have to report it, before WPF will render it.
            this.AddVisualChild(VideoImage);
        }

        /// <summary>
        /// Measure override
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            this.VideoImage.Measure(availableSize);
            // The container asks for exactly the size its single Image wants.
            return this.VideoImage.DesiredSize;
        }

        /// <summary>
        /// Calculate the size for the child element.
        /// </summary>
        /// <param name="finalSize">Size</param>
        /// <returns>Size</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The Image fills the whole area given to the container.
            this.VideoImage.Arrange(new Rect(finalSize));
            return finalSize;
        }

        // Always one child
        /// <summary>
        /// Gets visual child counts
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets visual child by index
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            // Only index 0 is valid. Negative indexes are not rejected here and also return the
            // Image.
            if (index > 0)
            {
                throw new IndexOutOfRangeException();
            }

            return this.VideoImage;
        }
    }
}
