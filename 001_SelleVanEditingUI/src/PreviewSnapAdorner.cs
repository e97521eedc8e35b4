/*
 * Draws snap guide lines as a non-interactive overlay on an adorned element. Callers fill the
 * SnapLines list and call UpdatePosition, which asks the containing adorner layer to refresh the
 * element. OnRender strokes each line with one translucent cyan pen. While device-pixel snapping
 * is on, it also sets guideline coordinates so the thin lines fall on whole pixels instead of
 * blurring across two.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class PreviewSnapAdorner : Adorner
    {
        #region Member Variables
        /// <summary>
        /// The pen.
        /// </summary>
        protected Pen _pen;

        /// <summary>
        /// The adornedelement to attach to.
        /// </summary>
        protected UIElement _adornedElement;

        /// <summary>
        /// The collection of adornments.
        /// </summary>
        private List<SnapLine> _snapLines;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PreviewSnapAdorner"/> class.
        /// </summary>
        /// <param name="adornedElement"></param>
        public PreviewSnapAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _adornedElement = adornedElement;

            // Disabled, unfocusable and invisible to hit testing, so the overlay never takes mouse
            // or keyboard input from the element beneath it.
            this.IsEnabled = false;
            this.Focusable = false;
            this.IsHitTestVisible = false;
            this.SnapsToDevicePixels = true;

            _snapLines = new List<SnapLine>();
            // The thickness of 1 is what OnRender halves to place guidelines on both edges of each
            // stroke.
            _pen = new Pen(
                new SolidColorBrush(Color.FromArgb(0xcd, 0x00, 0xff, 0xff)),
                1);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the snaplines.
        /// </summary>
        public List<SnapLine> SnapLines
        {
            // Returns the list itself, not a copy, so callers add or clear lines in place. Nothing
            // watches the list, so the drawing changes only when the adorner renders again.
            get { return _snapLines; }
        }
        #endregion

        #region Implementation

        /// <summary>
        /// The event handler for the OnRender method.
        /// </summary>
        /// <param name="dc"></param>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // The guideline collections exist only while snapping is on; otherwise they stay null,
            // and every later use is guarded by the same flag.
            DoubleCollection x = this.SnapsToDevicePixels ? new DoubleCollection() : null;
            DoubleCollection y = this.SnapsToDevicePixels ? new DoubleCollection() : null;
            // Half the pen width. For example, a horizontal line at y=10 gets y guidelines at 9.5
            // and 10.5, one on each edge of the 1-wide stroke.
            double offset = _pen.Thickness / 2.0;

            foreach (SnapLine snapLine in _snapLines)
            {
                #region Snap To Device Pixels
                if (this.SnapsToDevicePixels)
                {
                    if (snapLine.Type == SnapOrientation.Horizontal)
                    {
                        // For a horizontal line from x=0 to x=100, diff is 100 and x guidelines go
                        // at 0, 50 and 100 (start, middle and end).
                        double diff = snapLine.EndPoint.X - snapLine.StartPoint.X;
                        x.Add(snapLine.StartPoint.X);
                        x.Add(snapLine.StartPoint.X + diff * 0.5);
                        x.Add(snapLine.StartPoint.X + diff);
                        y.Add(snapLine.StartPoint.Y - offset);
                        y.Add(snapLine.StartPoint.Y + offset);
                    }
                    else if (snapLine.Type == SnapOrientation.Vertical)
                    {
                        // This mirrors the horizontal case: two x guidelines straddle the stroke,
                        // and three y guidelines mark the start, middle and end.
                        x.Add(snapLine.StartPoint.X - offset);
                        x.Add(snapLine.StartPoint.X + offset);
                        double diff = snapLine.EndPoint.Y - snapLine.StartPoint.Y;
                        y.Add(snapLine.StartPoint.Y);
                        y.Add(snapLine.StartPoint.Y + diff * 0.5);
                        y.Add(snapLine.StartPoint.Y + diff);
                    }
                }
                #endregion

                dc.DrawLine(_pen, snapLine.StartPoint, snapLine.EndPoint);
            }

            #region Snap To Device Pixels
            if (this.SnapsToDevicePixels)
            {
                // The adorner's far edges are added last, and both sets then replace whatever
                // guidelines the previous render left on the visual.
                x.Add(this.ActualWidth);
                y.Add(this.ActualHeight);
                this.VisualXSnappingGuidelines = x;
                this.VisualYSnappingGuidelines = y;
            }
            #endregion
        }


        /// <summary>
        /// Update the position.
        /// </summary>
        public virtual void UpdatePosition()
        {
            // Only an adorner already placed in an AdornerLayer can be refreshed. Before it is
            // added, or after it is removed, this call does nothing.
            AdornerLayer parent = this.Parent as AdornerLayer;
            if (parent != null)
            {
                parent.Update(_adornedElement);
            }
        }
        #endregion
    }
}
