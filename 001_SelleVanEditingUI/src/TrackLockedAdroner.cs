/*
 * Draws a faint striped cover over a track's area, as tall as the track's ActualHeight. It adds
 * itself to the element's adorner layer when built but starts collapsed, so it shows only once its
 * Visibility is changed. Update forces a redraw, and Detach removes it from its layer.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class TrackLockedAdroner : Adorner
    {
        private UIElement element;
        private LinearGradientBrush brush;
        /// <summary>
        /// A weak reference does not keep the track view model alive; once the track is collected,
        /// the cover's height becomes 0.
        /// </summary>
        private WeakReference _track;

        public TrackLockedAdroner(UIElement element, TrackViewModel track)
            : base(element)
        {
            this.element = element;
            _track = new WeakReference(track);

            this.IsHitTestVisible = false;

            // Keeps the stripes from drawing outside the adorner's bounds.
            ClipToBounds = true;

            this.Visibility = Visibility.Collapsed;

            brush = new LinearGradientBrush();
            // Absolute mapping from (0,0) to (2,2) with Repeat, and hard stops at 0.5, tile
            // diagonal stripes that alternate white and dark gray, each about 1.4 pixels wide
            // measured across the stripe.
            brush.SpreadMethod = GradientSpreadMethod.Repeat;
            brush.MappingMode = BrushMappingMode.Absolute;
            brush.StartPoint = new Point(0, 0);
            brush.EndPoint = new Point(2, 2);

            GradientStopCollection gsc = new GradientStopCollection();
            gsc.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFFFFF"), 0));
            gsc.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFFFFF"), .5));
            gsc.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF4A4A4A"), .5));
            gsc.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF4A4A4A"), 1));

            brush.GradientStops = gsc;

            // The brush is frozen, since it never changes after this point.
            brush.Freeze();


            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            layer.Add(this);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // All drawing until Pop is at 20% opacity, so the stripes only tint the track.
            dc.PushOpacity(0.2);

            dc.DrawRectangle(this.brush,
                null, new Rect(0, 0, this.ActualWidth,
                    this._track != null && this._track.IsAlive ? ((this._track.Target as TrackViewModel).ActualHeight) : 0));

            dc.Pop();
        }

        /// <summary>
        /// Redraws, for example so a new track height is picked up.
        /// </summary>
        public void Update()
        {
            this.InvalidateVisual();
        }
        internal void Detach()
        {
            try
            {
                // Swallows any exception from the removal, and does nothing when no layer is
                // found.
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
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
