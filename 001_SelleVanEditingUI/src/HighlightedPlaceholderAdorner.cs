/*
 * Draws a frame around a placeholder on top of the adorned element. The constructor captures the
 * placeholder's position, anchor, scale, rotation and native size once, converting fractions to
 * element units. OnRender replays them as nested transforms before drawing the rectangle.
 */
using SelleVan.Common;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Adorner that draws a highlight rectangle around a placeholder.
    /// </summary>
    public class HighlightedPlaceholderAdorner : Adorner
    {
        #region Private Constants
        private static readonly System.Windows.Media.Brush BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(31, 71, 51));
        private const double PenThinkness = 2;
        #endregion

        #region Private Fields
        private Pen _pen;
        private Size _size;
        private Size _drawingSize;
        private Point _position;
        private Point _anchorPoint;
        private double _scaleX;
        private double _scaleY;
        private double _rotation;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="adornedElement">Element to which the adorner is applied.</param>
        /// <param name="placeholder">The placeholder whose position, scale and rotation define the highlight.</param>
        public HighlightedPlaceholderAdorner(UIElement adornedElement, ItemPreviewViewModel placeholder) : base(adornedElement)
        {
            if (adornedElement == null) NVTrace.ErrorOutput($"{nameof(adornedElement)} cannot be null in {nameof(HighlightedPlaceholderAdorner)} constructor");
            // The size is read from DesiredSize only once, so later layout changes are not
            // reflected in the highlight.
            _size = new Size(adornedElement.DesiredSize.Width, adornedElement.DesiredSize.Height);
            // Position values are fractions of the element size: 0.5 on a width of 200 gives 100.
            _position = new Point(_size.Width * placeholder.PositionValueX, _size.Height * placeholder.PositionValueY);
            _anchorPoint = new Point(placeholder.AnchorPointValueX, placeholder.AnchorPointValueY);
            _scaleX = placeholder.ScaleHorizontal;
            _scaleY = placeholder.ScaleVertical;
            _rotation = placeholder.RotationValue;
            _drawingSize = new Size(_size.Width * placeholder.NativeScaleHorizontal, _size.Height * placeholder.NativeScaleVertical);
            // Dividing by the smaller scale keeps the stroke 2 units wide on that axis after
            // scaling. With scales 0.5 and 2 the pen is 4 wide and renders 2 wide horizontally.
            _pen = new Pen(BorderBrush, PenThinkness / Math.Min(_scaleX, _scaleY));
            _pen.Freeze();
        }
        #endregion

        #region Protected Methods
        protected override void OnRender(DrawingContext drawingContext)
        {
            var anchorAbsolutePos = new Point(_size.Width * _anchorPoint.X, _size.Height * _anchorPoint.Y);
            // The translation moves the anchor onto the position. Width 200, anchor 0.5 and
            // position 150 give an anchor at 100 and a shift of 50.
            var transAbsolute = new Point(_position.X - anchorAbsolutePos.X, _position.Y - anchorAbsolutePos.Y);
            drawingContext.PushTransform(new TranslateTransform(transAbsolute.X, transAbsolute.Y));
            // Scale and rotation both pivot on the anchor, so the anchor stays at the translated
            // position.
            drawingContext.PushTransform(new ScaleTransform(_scaleX, _scaleY, anchorAbsolutePos.X, anchorAbsolutePos.Y));
            drawingContext.PushTransform(new RotateTransform(_rotation, anchorAbsolutePos.X, anchorAbsolutePos.Y));
            // The rectangle has the native size and is centred within the element's bounds.
            var drawingRectangle = new Rect(new Point((_size.Width - _drawingSize.Width) / 2, (_size.Height - _drawingSize.Height) / 2), _drawingSize);
            drawingContext.DrawRectangle(null, _pen, drawingRectangle);

            // One Pop for each of the three pushed transforms.
            drawingContext.Pop();
            drawingContext.Pop();
            drawingContext.Pop();
        }
        #endregion
    }
}
