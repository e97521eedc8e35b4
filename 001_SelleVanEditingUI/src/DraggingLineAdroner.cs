/*
 * Draws a vertical dashed guide line over a scroll viewer's content, with arrow markers beside it
 * whose picture depends on the track operation mode. The constructor attaches the adorner to the
 * content's adorner layer and leaves it hidden. Callers move the line through StartOffset or
 * Update, and both ask the layer to re-render. OnRender adds the viewer's vertical scroll offset
 * to every y coordinate, so the line and arrows stay in the visible part of the scrolled content.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class DraggingLineAdroner : Adorner
    {
        /// <summary>
        /// Height of the horizontal scroll bar, read once in the constructor and subtracted from
        /// the line's length.
        /// </summary>
        double _scrollBarHeight = 0;
        double _startOffset = 0.0;
        ScrollViewer scrollViewer;
        UIElement adornerElement;
        /// <summary>
        /// Y positions of the arrows, measured from the top of the visible area.
        /// </summary>
        List<double> _arrowPoints;

        AdornerLayer _layer;
        /// <summary>
        /// Each brush is looked up in the resources on the first render and cached for later
        /// renders.
        /// </summary>
        DrawingBrush _overWriteBrush = null;
        DrawingBrush _shiftBrush = null;
        DrawingBrush _replaceBrush = null;
        TrackOperateMode _trackOperateMode;

        public DraggingLineAdroner(ScrollViewer scrollViewer)
            : base(scrollViewer.Content as UIElement)
        {
            this.adornerElement = scrollViewer.Content as UIElement;
            this.scrollViewer = scrollViewer;
            _scrollBarHeight = FrameworkElementExtension.FindChildFromName("PART_HorizontalScrollBar", scrollViewer).ActualHeight;
            // Input passes through to the content, and nothing shows until a caller changes
            // Visibility.
            this.IsHitTestVisible = false;
            this.IsClipEnabled = true;
            this.Visibility = System.Windows.Visibility.Hidden;
            _arrowPoints = new List<double>();
            _layer = AdornerLayer.GetAdornerLayer(this.adornerElement);
            _layer.Add(this);
        }

        public double StartOffset
        {
            set { _startOffset = value; UpdatePosition(); }
            get { return _startOffset; }
        }

        public TrackOperateMode TrackOperateMode
        {
            get { return _trackOperateMode; }
            // Setting the mode does not re-render, so the new arrow picture appears on the next
            // render.
            set { _trackOperateMode = value; }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Negative offsets are clamped, so a start offset of -12 draws at x = 0.
            double offsetX = _startOffset > 0 ? _startOffset : 0.0;
            double offsetY = scrollViewer.ContentVerticalOffset;
            if (_overWriteBrush == null)
            {
                _overWriteBrush = (adornerElement as FrameworkElement).FindResource("OverWriteArrow") as DrawingBrush;
            }
            if (_shiftBrush == null)
            {
                _shiftBrush = (adornerElement as FrameworkElement).FindResource("ShiftArrow") as DrawingBrush;
            }
            if (_replaceBrush == null)
            {
                _replaceBrush = (adornerElement as FrameworkElement).FindResource("ReplaceArrow") as DrawingBrush;
            }

            // Shift and overwrite arrows are 17 by 12 and replace arrows 17 by 17; any other mode
            // draws no arrows but still draws the line.
            foreach (double point in _arrowPoints)
            {
                if (TrackOperateMode == TrackOperateMode.SHIFT)
                {
                    dc.DrawRectangle(_shiftBrush, null, new Rect(offsetX, point + offsetY, 17, 12));
                }
                else if (TrackOperateMode == TrackOperateMode.OVERWRITE)
                {
                    dc.DrawRectangle(_overWriteBrush, null, new Rect(offsetX, point + offsetY, 17, 12));
                }
                else if (TrackOperateMode == TrackOperateMode.REPLACE)
                {
                    dc.DrawRectangle(_replaceBrush, null, new Rect(offsetX, point + offsetY, 17, 17));
                }
            }

            Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(255, 74, 74, 74)), 1);
            pen.DashStyle = new DashStyle(new double[] { 2.5 }, 5);
            pen.Freeze();

            // With pixel snapping on, x guidelines sit half a unit either side of the 1-unit line,
            // and y guidelines come in pairs every 5 units down its length.
            DoubleCollection xSnapLines = this.SnapsToDevicePixels ? new DoubleCollection() : null;
            DoubleCollection ySnapLines = this.SnapsToDevicePixels ? new DoubleCollection() : null;
            if (this.SnapsToDevicePixels)
            {
                xSnapLines.Add(offsetX - 0.5);
                xSnapLines.Add(offsetX + 0.5);
                double y = offsetY;
                while (y <= scrollViewer.DesiredSize.Height - _scrollBarHeight + offsetY)
                {
                    ySnapLines.Add(y - 0.25);
                    ySnapLines.Add(y + 2.75);
                    y += 5;
                }
            }
            // The line runs from the top of the visible area down by the desired height less the
            // scroll bar: with height 300, bar 17 and scroll offset 100, it spans y 100 to 383.
            dc.DrawLine(pen, new Point(offsetX, 0 + offsetY), new Point(offsetX, scrollViewer.DesiredSize.Height - _scrollBarHeight + offsetY));

            if (this.SnapsToDevicePixels)
            {
                this.VisualXSnappingGuidelines = xSnapLines;
                this.VisualYSnappingGuidelines = ySnapLines;
            }
        }

        internal void Update(double position, List<double> arrawPoints)
        {
            this._startOffset = position;
            // Keeps the caller's list itself, not a copy.
            this._arrowPoints = arrawPoints;
            this.UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (_layer != null)
            {
                _layer.Update(this.adornerElement);
            }
        }

        internal void Detach()
        {
            if (_layer != null)
            {
                _layer.Remove(this);
            }
        }
    }
}
