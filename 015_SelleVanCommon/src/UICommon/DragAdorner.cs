/*
 * Adorner that shows a translucent rectangle painted with a VisualBrush of a chosen element,
 * offset from the adorned element by TopLeftPoint. The constructor adds it to the given
 * AdornerLayer at once, and Detach removes it. Setting TopLeftPoint asks the layer to update,
 * after which GetDesiredTransform appends a translation by that point. The rectangle is the single
 * visual child, measured and arranged to fill the adorner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SelleVan.Common
{
    public class DragAdorner : Adorner
    {
        // Fields
        private const double DEFAULT_OPACITY = 0.5;
        /// <summary>
        /// Protected so subclasses can restyle the preview, as DragBorderAdorner does with a stroke
        /// and rendered size.
        /// </summary>
        protected Rectangle _adornRect;
        private Point _topLeftPoint;
        private AdornerLayer _adornerLayer;

        public DragAdorner(UIElement adornedElement, UIElement visualElement, AdornerLayer layer)
            : this(adornedElement, visualElement, layer, DEFAULT_OPACITY)
        { }

        public DragAdorner(UIElement adornedElement, AdornerLayer layer)
            : this(adornedElement, adornedElement, layer, DEFAULT_OPACITY)
        {
        }

        public DragAdorner(UIElement adornedElement, UIElement visualElement, AdornerLayer layer, double opacity)
            : base(adornedElement)
        {
            if (adornedElement == null)
                throw new System.ArgumentNullException("adornedElement is null");

            if (layer == null)
                throw new System.ArgumentNullException("adornerLayer is null");

            // Hit testing is off, so the moving preview never receives mouse input meant for
            // elements under it.
            this.IsHitTestVisible = false;

            _adornRect = new Rectangle();
            // DesiredSize is zero until the element has been measured, which leaves the rectangle
            // empty.
            _adornRect.Width = visualElement.DesiredSize.Width;
            _adornRect.Height = visualElement.DesiredSize.Height;
            VisualBrush brush = new VisualBrush(visualElement);
            // Stretch.None draws the element at its natural size instead of scaling it to the
            // rectangle.
            brush.Stretch = Stretch.None;
            // Opacity is set on the adorner, so it also fades any stroke a subclass adds.
            this.Opacity = opacity;
            _adornRect.Fill = brush;
            
            _adornerLayer = layer;
            _adornerLayer.Add(this);
        }

        // detach from layer
        public void Detach()
        {
            if (_adornerLayer != null)
            {
                _adornerLayer.Remove(this);
            }
        }
        // Overrides
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The rectangle fills whatever size the layer arranges.
            _adornRect.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected void UpdatePosition()
        {
            if (_adornerLayer != null && this.AdornedElement != null)
                _adornerLayer.Update(this.AdornedElement);
        }

        public Point TopLeftPoint
        {
            get { return _topLeftPoint; }
            set
            {
                _topLeftPoint = new Point(value.X, value.Y);
                this.UpdatePosition();
            }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // The translation follows the layer's own transform, so TopLeftPoint is an offset from
            // the adorned element's position.
            result.Children.Add(new TranslateTransform(_topLeftPoint.X, _topLeftPoint.Y));
            return result;
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because VisualChildrenCount is always 1.
            return _adornRect;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _adornRect.Measure(constraint);
            return _adornRect.DesiredSize;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
    }


}
