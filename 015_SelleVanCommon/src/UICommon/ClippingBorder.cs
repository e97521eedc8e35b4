/*
 * Clips a Border's content to a rounded rectangle that matches its CornerRadius, so children do
 * not draw past the rounded corners. The clip geometry is rebuilt whenever the size changes and,
 * while the border is loaded, whenever CornerRadius changes.
 */
namespace SelleVan.Common
{
    using System;
    using System.Windows.Controls;

    public class ClippingBorder : Border
    {
        /// <summary>
        /// One descriptor is shared by all instances. Each instance registers its handler on Loaded
        /// and removes it on Unloaded, so the descriptor does not keep unloaded borders referenced.
        /// </summary>
        private static System.ComponentModel.DependencyPropertyDescriptor dpd =
          System.ComponentModel.DependencyPropertyDescriptor.FromProperty(CornerRadiusProperty, typeof(ClippingBorder));

        public ClippingBorder()
        {
            this.SizeChanged += this.RecalculateClip;
            this.Loaded += (o, e) => dpd.AddValueChanged(this, RecalculateClip);
            this.Unloaded += (o, e) => dpd.RemoveValueChanged(this, RecalculateClip);
        }

        /// <summary>
        /// Traces the outline counterclockwise from the top of the left edge, drawing each corner
        /// as an arc with that corner's radius. For a 100x50 border with radius 10: (0,10) to
        /// (0,40), arc to (10,50), line to (90,50), arc to (100,40), line to (100,10), arc to
        /// (90,0), line to (10,0), arc back to (0,10).
        /// </summary>
        void RecalculateClip(Object o, EventArgs args)
        {
            System.Windows.Size Size = RenderSize;
            System.Windows.Media.StreamGeometry _clipContent = new System.Windows.Media.StreamGeometry();

            using (System.Windows.Media.StreamGeometryContext Sgc = _clipContent.Open())
            {
                Sgc.BeginFigure(new System.Windows.Point(0.0, CornerRadius.TopLeft), true, true);
                Sgc.LineTo(new System.Windows.Point(0.0, Size.Height - CornerRadius.BottomLeft), true, false);
                Sgc.ArcTo(new System.Windows.Point(CornerRadius.BottomLeft, Size.Height), new System.Windows.Size(CornerRadius.BottomLeft, CornerRadius.BottomLeft), 45, false, System.Windows.Media.SweepDirection.Counterclockwise, true, false);
                Sgc.LineTo(new System.Windows.Point(Size.Width - CornerRadius.BottomRight, Size.Height), true, false);
                Sgc.ArcTo(new System.Windows.Point(Size.Width, Size.Height - CornerRadius.BottomRight), new System.Windows.Size(CornerRadius.BottomRight, CornerRadius.BottomRight), 45, false, System.Windows.Media.SweepDirection.Counterclockwise, true, false);
                Sgc.LineTo(new System.Windows.Point(Size.Width, CornerRadius.TopRight), true, false);
                Sgc.ArcTo(new System.Windows.Point(Size.Width - CornerRadius.TopRight, 0.0), new System.Windows.Size(CornerRadius.TopRight, CornerRadius.TopRight), 45, false, System.Windows.Media.SweepDirection.Counterclockwise, true, false);
                Sgc.LineTo(new System.Windows.Point(CornerRadius.TopLeft, 0.0), true, false);
                Sgc.ArcTo(new System.Windows.Point(0.0, CornerRadius.TopLeft), new System.Windows.Size(CornerRadius.TopLeft, CornerRadius.TopLeft), 45, false, System.Windows.Media.SweepDirection.Counterclockwise, true, false);
            }

            // Freezing makes the geometry immutable before it is assigned as Clip.
            _clipContent.Freeze();

            this.Clip = _clipContent;
        }
    }
}
