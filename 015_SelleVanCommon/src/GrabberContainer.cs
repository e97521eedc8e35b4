using System.Windows.Controls;
using System.Windows.Media;

namespace SelleVan.Common
{
    /// <summary>
    /// A second view of a <see cref="GrabberPlayer"/>'s frames: the player shows the same bitmap in
    /// this container's VideoImage, so the video can be placed elsewhere too.
    /// </summary>
    public class GrabberContainer : ContentControl
    {
        public GrabberContainer()
        {
            VideoImage = new Image();
            VideoImage.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            VideoImage.LayoutTransform = new ScaleTransform(1, -1);
            Content = VideoImage;
        }

        public Image VideoImage { get; private set; }

        /// <summary>
        /// Drops the shown frame when the player closes its media.
        /// </summary>
        public void Uninit()
        {
            VideoImage.Source = null;
        }
    }
}
