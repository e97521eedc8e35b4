/*
 * Paints a white strip with a column of small holes every 10 units down its height, like film
 * sprocket holes, using a brush resource.
 */
using System.Windows;
using System.Windows.Media;

namespace SelleVan.Common
{
    public class FilmStrip : FrameworkElement
    {
        public FilmStrip()
        {
            // The last hole can run past the bottom edge; clipping hides the overflow.
            this.ClipToBounds = true;
        }

        private static readonly double STEP_HEIGHT = 10;
        private static readonly double STEP_LEFTMARGIN = 2;

        /// <summary>
        /// Static, so the first instance to render looks up the resource and all later instances
        /// reuse it.
        /// </summary>
        private static DrawingBrush filmStripBrush = null;
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (filmStripBrush == null)
            {
                filmStripBrush = FindResource("FilmStripBrush") as DrawingBrush;
            }

            drawingContext.DrawRectangle(new SolidColorBrush(Colors.White), null,
                new Rect(this.RenderSize));

            double height = 0;
            while (height < this.RenderSize.Height)
            {
                // Height grows before drawing, so the holes start at y 2, 12, 22 and so on.
                height += STEP_HEIGHT;
                drawingContext.DrawRectangle(filmStripBrush, null,
                    new Rect(STEP_LEFTMARGIN, height - 8, 8, 6));
            }
        }
    }
}
