/*
 * Shows a half-transparent black rectangle over an element during a track resize. It adds itself
 * to the element's adorner layer when constructed, and setting Rect moves the rectangle by asking
 * that layer to refresh the element's adorners. Remove takes it off the layer again.
 */
namespace SelleVan.EditingUI
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class TrackResizeAdorner : Adorner
    {
        private Rect rect;
        private UIElement element;

        /// <summary>
        /// Without a rect the field stays all zeros, an empty box at the origin, until Rect is set.
        /// </summary>
        public TrackResizeAdorner(UIElement element)
            : base(element)
        {
            this.IsHitTestVisible = false;

            this.element = element;

            // GetAdornerLayer returns null when the element has no adorner layer above it; then
            // this line throws.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            layer.Add(this);
        }

        public TrackResizeAdorner(UIElement element, Rect rect)
            : base(element)
        {
            this.IsHitTestVisible = false;

            this.element = element;
            this.rect = rect;

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            layer.Add(this);
        }

        /// <summary>
        /// Finds the layer through the element, not through Parent; nothing happens when neither
        /// the element nor its layer exists.
        /// </summary>
        public void Remove()
        {
            if (element != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
                if (layer != null)
                {
                    layer.Remove(this);
                }
            }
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
                // Only asks for an update while the adorner is in an adorner layer.
                this.UpdatePosition();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The fill is black at 0.5 opacity with a one-pixel black outline; new brushes are
            // made on each render.
            SolidColorBrush renderBrush = new SolidColorBrush(Colors.Black);
            renderBrush.Opacity = 0.5;
            Pen renderPen = new Pen(new SolidColorBrush(Colors.Black), 1);
           
            dc.DrawRectangle(renderBrush, renderPen, rect);
        }

        private void UpdatePosition()
        {
            AdornerLayer layer = this.Parent as AdornerLayer;
            if (layer != null)
            {
                // AdornerLayer.Update refreshes the layout and rendering of the adorners on the
                // element, so the new rect shows.
                layer.Update(this.element);
            }
        }
    }

}
