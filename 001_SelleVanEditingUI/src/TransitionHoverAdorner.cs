/*
 * Outlines a rectangle over an element, such as a transition being hovered, with a two-pixel dark
 * blue-gray border and no fill. It joins the element's adorner layer when constructed. Setting
 * Rect moves the outline by refreshing that layer, and Detach takes it off again.
 */
namespace SelleVan.EditingUI
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class TransitionHoverAdorner : Adorner
    {
        private Rect rect;
        private UIElement element;

        /// <summary>
        /// Without a rect the field stays all zeros, so nothing shows until Rect is set.
        /// </summary>
        public TransitionHoverAdorner(UIElement element)
            : base(element)
        {
            this.IsHitTestVisible = false;

            this.element = element;

            // GetAdornerLayer returns null when the element has no adorner layer above it; then
            // this line throws.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            layer.Add(this);
        }

        public TransitionHoverAdorner(UIElement element, Rect rect)
            : base(element)
        {
            this.IsHitTestVisible = false;

            this.element = element;
            this.rect = rect;

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            layer.Add(this);
        }

        public Rect Rect
        {
            get
            {
                return this.rect;
            }
            set
            {
                this.rect = value;
                // The refresh happens only while the adorner is attached to an adorner layer.
                this.UpdatePosition();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            Pen renderPen = new Pen(new SolidColorBrush(Color.FromRgb(36, 56, 66)), 2);
            // Corner radii of 0 give square corners; a null brush leaves the inside clear, so the
            // item under it stays visible.
            dc.DrawRoundedRectangle(null, renderPen, this.rect, 0, 0);
        }

        private void UpdatePosition()
        {
            AdornerLayer layer = this.Parent as AdornerLayer;
            if (layer != null)
            {
                layer.Update(this.element);
            }
        }

        /// <summary>
        /// Does nothing when the adorner is not in a layer; any exception from the removal is
        /// swallowed.
        /// </summary>
        internal void Detach()
        {
            try
            {
                AdornerLayer layer = this.Parent as AdornerLayer;
                if (layer != null)
                {
                    layer.Remove(this);
                }
            }
            catch
            {
            }
        }
    }

}
