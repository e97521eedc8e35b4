/*
 * Draws a rubber-band selection rectangle between StartPoint and EndPoint over an element, as
 * dashes in one brush drawn over a solid stroke in another. Each point setter asks the adorner
 * layer to re-render. The points may be set in any order, because the rectangle is built from both
 * corners.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public class RectangleSelectAdorner : Adorner
    {
        private double _dashedValue;
        private UIElement _adornedElement;
        private Point _startPoint, _endPoint;

        Pen _pen1;
        Pen _pen2;

        public RectangleSelectAdorner(UIElement adornedElement, Brush color1, Brush color2, double dashedValue, double strokeThickness)
            : base(adornedElement)
        {
            this._adornedElement = adornedElement;
           
            this.IsEnabled = false;
            this.Focusable = false;
            this.IsHitTestVisible = false;
            this.SnapsToDevicePixels = true;
            this.VisualEdgeMode = System.Windows.Media.EdgeMode.Aliased;
            // The dash length and the dashed pen's thickness are rounded to one decimal, while the
            // solid pen keeps the thickness as given.
            _dashedValue = Math.Round(dashedValue, 1);
            _pen1 = new Pen(color1, Math.Round(strokeThickness ,1));
            DashStyle dashStyle1 = new DashStyle();
            dashStyle1.Dashes.Add(_dashedValue);
            _pen1.DashStyle = dashStyle1;
            _pen1.DashCap = PenLineCap.Square;
            _pen2 = new Pen(color2, strokeThickness);
            _pen1.Freeze();
            _pen2.Freeze();
        }

        /// <summary>
        /// The defaults are black 2-unit dashes over a white 1-unit line.
        /// </summary>
        public RectangleSelectAdorner(UIElement adornedElement)
            : this(adornedElement, Brushes.Black, Brushes.White, 2, 1)
        {
            
        }      

        public Point StartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; UpdatePosition(); }
        }

        public Point EndPoint
        {
            get { return _endPoint; }
            set { _endPoint = value; UpdatePosition(); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            //修复蚂蚁线显示不全的问题，微调矩形的坐标
            Point point1 = new Point(Math.Round(_startPoint.X) + 0.5, Math.Round(_startPoint.Y) + 0.5);
            Point point2 = new Point(Math.Round(_endPoint.X) + 0.5, Math.Round(_endPoint.Y) + 0.5);
            // Rect sorts the corners itself, so dragging up or left works: start (10.2, 5.7) and
            // end (3, 20) become (10.5, 6.5) and (3.5, 20.5), a rectangle from x 3.5 to 10.5 and y
            // 6.5 to 20.5.
            Rect rect = new Rect(point1, point2);
            dc.DrawGeometry(null, _pen2, new RectangleGeometry(rect));
            dc.DrawGeometry(null, _pen1, new RectangleGeometry(rect));            
        }

        /// <summary>
        /// 重绘Adorner
        /// </summary>
        protected virtual void UpdatePosition()
        {
            // Until the adorner has been added to a layer, Parent is not one, and setting a point
            // only stores it.
            AdornerLayer adornerLayer = this.Parent as AdornerLayer;
            if (adornerLayer != null)
            {
                adornerLayer.Update(this._adornedElement);
            }
        }    
    }
}
