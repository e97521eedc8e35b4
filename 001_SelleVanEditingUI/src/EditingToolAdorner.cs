/*
 * Draws editing feedback over an element: a cut line, or dashed outlines for slip, trim and left
 * or right roll, chosen by Type. Rect gives the clip's area, and LeftOffset and RightOffset move
 * its left and right edges. Setting Rect, or changing either offset, asks the adorner layer to
 * re-render, while Type and SlipHeight take effect only on the next render. Outlines are drawn as
 * a solid light stroke under dark dashes, with coordinates moved onto pixel centers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
	public class EditingToolAdorner : Adorner
	{
		protected Pen _pen;
		protected Pen _dashedPen;
		protected Pen _cutPen;
		protected SolidColorBrush _renderBrush;
		protected UIElement _adornedElement;

		protected AdornerType _type;
		protected Rect _rect;

		protected SolidColorBrush _darkBrush = new SolidColorBrush(Color.FromArgb(255, 74, 74, 74));
		protected SolidColorBrush _lightBrush = Brushes.White;
		protected Brush _slipBrush = new SolidColorBrush(Color.FromArgb(255, 36, 56, 66));

		public Rect Rect
		{
			get { return _rect; }
			// This setter always redraws; the offset setters below redraw only when the value
			// changes.
			set { _rect = value; UpdatePosition(); }
		}
		private double _leftOffset = 0.0;

		public double LeftOffset
		{
			get { return _leftOffset; }
			set
			{
				if (!_leftOffset.Equals(value))
				{
					_leftOffset = value;
					UpdatePosition();
				}
			}
		}
		private double _rightOffset = 0.0;

		public double RightOffset
		{
			get { return _rightOffset; }
			set
			{
				if (_rightOffset != value)
				{
					_rightOffset = value;
					UpdatePosition();
				}
			}
		}
		private double _slipHeight = 0.0;

		public double SlipHeight
		{
			get { return _slipHeight; }
			// Bottom y of the filled slip strips; setting it does not redraw.
			set { _slipHeight = value; }
		}

		public AdornerType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public EditingToolAdorner(UIElement adornedElement, AdornerType type)
			: base(adornedElement)
		{
			this._adornedElement = adornedElement;
			this._renderBrush = Brushes.Black;

			_pen = new Pen(Brushes.Black, 2);
			// Clone makes a deep, unfrozen copy, so the dash change below alters only _cutPen and
			// not the shared DashStyles.Dot.
			_dashedPen = _pen.Clone();
			_dashedPen.DashStyle = DashStyles.Dot;

			_cutPen = _dashedPen.Clone();
			_cutPen.Thickness = 1;
			// At thickness 1 this gives the cut line dashes 2 units long with 2-unit gaps.
			_cutPen.DashStyle.Dashes = new DoubleCollection(new List<double> { 2, 2 });

			// Turns off antialiasing for this visual's edges.
			this.VisualEdgeMode = System.Windows.Media.EdgeMode.Aliased;
			this._type = type;
			_leftOffset = 0;
			_rightOffset = 0;
			_slipHeight = 0;
			// Disabled, unfocusable and not hit-testable, so input reaches the element underneath.
			this.IsEnabled = false;
			this.Focusable = false;
			this.IsHitTestVisible = false;
			_slipBrush.Freeze();
		}

		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);

			// Unknown, and any value not listed in the switch, draws nothing.
			if (_type == AdornerType.Unknown)
				return;

			switch (_type)
			{
				case AdornerType.Cut:

					// The cut line is vertical, at the rect's left edge moved right by LeftOffset,
					// and spans the rect's height.
					Point topLeft = new Point(_rect.TopLeft.X + _leftOffset, _rect.TopLeft.Y);
					Point bottomLeft = new Point(_rect.BottomLeft.X + _leftOffset, _rect.BottomLeft.Y);
					DoubleCollection xSnapLines = this.SnapsToDevicePixels ? new DoubleCollection() : null;
					DoubleCollection ySnapLines = this.SnapsToDevicePixels ? new DoubleCollection() : null;
					if (this.SnapsToDevicePixels)
					{
						double halfpenwidth = _cutPen.Thickness / 2;
						double height = _rect.Height;
						xSnapLines.Add(topLeft.X - halfpenwidth);
						ySnapLines.Add(topLeft.Y);
						xSnapLines.Add(topLeft.X - halfpenwidth);
						ySnapLines.Add(bottomLeft.Y + height);
						ySnapLines.Add(bottomLeft.Y + height * 0.75);
					}
					dc.DrawLine(_cutPen, topLeft, bottomLeft);

					if (this.SnapsToDevicePixels)
					{
						this.VisualXSnappingGuidelines = xSnapLines;
						this.VisualYSnappingGuidelines = ySnapLines;
					}
					break;

				case AdornerType.Slip:

					DrawDashedRectangle(dc, 2, 1, _darkBrush, _lightBrush, _rect.TopLeft, _rect.BottomRight);
					// The strips fill from x = -LeftOffset to the rect's left edge, and from its
					// right edge to RightOffset beyond it, both from the rect's top down to
					// SlipHeight; Rect sorts the two corners itself. With X 100, width 50,
					// LeftOffset 30, RightOffset 20 and SlipHeight 40, they cover x -30 to 100 and
					// x 150 to 170.
					dc.DrawRectangle(_slipBrush, null, new Rect(new Point(-_leftOffset, _rect.Y), new Point(_rect.X, _slipHeight)));
					dc.DrawRectangle(_slipBrush, null, new Rect(_rect.TopRight, new Point(_rect.X + _rect.Width + _rightOffset, _slipHeight)));

					break;

				case AdornerType.Trim:

					// The outline runs from X + LeftOffset to X + Width + RightOffset: with X 100,
					// width 50, LeftOffset 10 and RightOffset -5 it spans x 110 to 145.
					Point leftOffset = new Point(_rect.X + _leftOffset, _rect.Y);
					DrawDashedRectangle(dc, 2, 1, _darkBrush, _lightBrush, leftOffset,
							new Point(leftOffset.X + _rect.Width + _rightOffset - _leftOffset, leftOffset.Y + _rect.Height));

					break;

				case AdornerType.LeftRoll:

					Rect leftOffsetRect = new Rect(new Point(_rect.X + _leftOffset, _rect.Y), new Size(_rect.Width + _rightOffset - _leftOffset, _rect.Height));
					// Lifting the bottom edge by one unit, then shifting it half a unit in
					// DrawDashedLine, puts it on the last pixel row of the rect when its
					// coordinates are whole.
					leftOffsetRect.Height = leftOffsetRect.Height - 1;

					// p_02 and p_03 lie 8 units right of and below the top-left corner, and p_05
					// and p_06 8 units right of and above the bottom-left corner, so the outline
					// cuts both left corners off diagonally.
					Point p_01 = new Point(leftOffsetRect.TopLeft.X, leftOffsetRect.TopLeft.Y);
					Point p_02 = new Point(p_01.X + 8, p_01.Y);
					Point p_03 = new Point(p_01.X, p_01.Y + 8);

					Point p_04 = new Point(leftOffsetRect.BottomLeft.X, leftOffsetRect.BottomLeft.Y);
					Point p_05 = new Point(p_04.X + 8, p_04.Y);
					Point p_06 = new Point(p_04.X, p_04.Y - 8);

					Point p_07 = leftOffsetRect.TopRight;
					Point p_08 = leftOffsetRect.BottomRight;

					// Each white triangle has vertices 8 units left of, 8 units right of and 8
					// units inside its corner, so it fills the cut-off corner and extends past the
					// left edge.
					DrawTriangle(dc, new Point(p_01.X - 8, p_01.Y), p_02, p_03, Brushes.White, new Pen(Brushes.White, 0.0));
					DrawTriangle(dc, new Point(p_04.X - 8, p_04.Y), p_05, p_06, Brushes.White, new Pen(Brushes.White, 0.0));
					// The six segments trace the outline: top diagonal, left edge, bottom
					// diagonal, bottom edge, right edge and top edge.
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_02, p_03);
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_03, p_06);
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_06, p_05);
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_05, p_08);
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_08, p_07);
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_07, p_02);

					break;

				case AdornerType.RightRool:

					// RightRool mirrors LeftRoll: the same span, with the cut corners and
					// triangles on the right side.
					Rect rightOffsetRect = new Rect(new Point(_rect.X + _leftOffset, _rect.Y), new Size(_rect.Width + _rightOffset - _leftOffset, _rect.Height));
					rightOffsetRect.Height = rightOffsetRect.Height - 1;

					Point p_09 = new Point(rightOffsetRect.TopRight.X, rightOffsetRect.TopRight.Y);
					Point p_10 = new Point(p_09.X - 8, p_09.Y);
					Point p_11 = new Point(p_09.X, p_09.Y + 8);

					Point p_12 = new Point(rightOffsetRect.BottomRight.X, rightOffsetRect.BottomRight.Y);
					Point p_13 = new Point(p_12.X - 8, p_12.Y);
					Point p_14 = new Point(p_12.X, p_12.Y - 8);

					Point p_15 = rightOffsetRect.TopLeft;
					Point p_16 = rightOffsetRect.BottomLeft;

					DrawTriangle(dc, new Point(p_09.X + 8, p_09.Y), p_10, p_11, Brushes.White, new Pen(Brushes.White, 0.0));
					DrawTriangle(dc, new Point(p_12.X + 8, p_12.Y), p_13, p_14, Brushes.White, new Pen(Brushes.White, 0.0));
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_10, p_11);
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_11, p_14);
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_14, p_13);
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_13, p_16);
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_16, p_15);
					DrawDashedLine(dc, 2, 1, _darkBrush, _lightBrush, p_15, p_10);
					break;
			}

		}

		/// <summary>
		/// Draws a solid color2 stroke and then color1 dashes on top, so the gaps show color2. The
		/// dash length is rounded to a whole number and the dashed pen's thickness to one decimal.
		/// Rounding each corner and adding 0.5 centers a 1-unit stroke on a pixel: 10.3 becomes
		/// 10.5.
		/// </summary>
		private void DrawDashedRectangle(DrawingContext drawingContext, double dashValue, double thickness, Brush color1, 
			Brush color2, Point topLeft, Point bottomRight)
		{
			Pen pen1 = new Pen(color1, Math.Round(thickness, 1));
			DashStyle dashStyle1 = new DashStyle();
			dashStyle1.Dashes.Add(Math.Round(dashValue));
			pen1.DashStyle = dashStyle1;
			pen1.DashCap = PenLineCap.Square;
			Pen pen2 = new Pen(color2, thickness);
			pen1.Freeze();
			pen2.Freeze();


			//修复蚂蚁线显示不全的问题，微调矩形的坐标
			Point point1 = new Point(Math.Round(topLeft.X) + 0.5, Math.Round(topLeft.Y) + 0.5);
			Point point2 = new Point(Math.Round(bottomRight.X) + 0.5, Math.Round(bottomRight.Y) + 0.5);
			Rect rect = new Rect(point1, point2);

			drawingContext.DrawGeometry(null, pen2, new RectangleGeometry(rect));
			drawingContext.DrawGeometry(null, pen1, new RectangleGeometry(rect));
		}

		/// <summary>
		/// Uses the same two-pass drawing and half-pixel alignment as DrawDashedRectangle for one
		/// segment, so a start at (10.3, 4.8) is drawn from (10.5, 5.5).
		/// </summary>
		private void DrawDashedLine(DrawingContext drawingContext, double dashValue, double thickness, Brush color1,
			Brush color2, Point start, Point end)
		{
			Pen pen1 = new Pen(color1, Math.Round(thickness, 1));
			DashStyle dashStyle1 = new DashStyle();
			dashStyle1.Dashes.Add(Math.Round(dashValue));
			pen1.DashStyle = dashStyle1;
			pen1.DashCap = PenLineCap.Square;
			Pen pen2 = new Pen(color2, thickness);
			pen1.Freeze();
			pen2.Freeze();



			//修复蚂蚁线显示不全的问题，微调矩形的坐标
			Point point1 = new Point(Math.Round(start.X) + 0.5, Math.Round(start.Y) + 0.5);
			Point point2 = new Point(Math.Round(end.X) + 0.5, Math.Round(end.Y) + 0.5);

			drawingContext.DrawLine(pen2, point1, point2);
			drawingContext.DrawLine(pen1, point1, point2);
		}

		/// <summary>
		/// Builds an open three-point figure: the fill covers the whole triangle, and the pen
		/// strokes only the two segments.
		/// </summary>
		private void DrawTriangle(DrawingContext drawingContext, Point point1, Point point2, Point point3, Brush fill, Pen pen)
		{
			var path = new PathFigure();

			path.StartPoint = point1;

			var s1 = new LineSegment();
			s1.Point = point2;

			var s2 = new LineSegment();
			s2.Point = point3;

			var ss = new PathSegmentCollection();
			ss.Add(s1);
			ss.Add(s2);

			path.Segments = ss;

			var pathfig = new PathFigureCollection();
			pathfig.Add(path);

			var g = new PathGeometry();
			g.Figures = pathfig;

			drawingContext.DrawGeometry(fill, pen, g);
		}

		private void DrawDashedPath(DrawingContext drawingContext, double dashValue, double thickness, Brush color1, Brush color2, Point[] points)
		{
			Pen pen1 = new Pen(color1, Math.Round(thickness, 1));
			DashStyle dashStyle1 = new DashStyle();
			dashStyle1.Dashes.Add(Math.Round(dashValue));
			pen1.DashStyle = dashStyle1;
			pen1.DashCap = PenLineCap.Square;
			Pen pen2 = new Pen(color2, thickness);
			pen1.Freeze();
			pen2.Freeze();
			if (points.Count() <= 1)
			{
				return;
			}
			PathFigure pf = new PathFigure();
			pf.StartPoint = points[0];
			PathSegmentCollection psc = new PathSegmentCollection();
			for (int i = 1; i < points.Length; i++)
			{
				LineSegment ls = new LineSegment();
				ls.Point = points[i];
				psc.Add(ls);
			}
			pf.Segments = psc;
			PathFigureCollection pfc = new PathFigureCollection();
			pfc.Add(pf);
			PathGeometry g = new PathGeometry();
			g.Figures = pfc;

			drawingContext.DrawGeometry(null, pen2, g);
			drawingContext.DrawGeometry(null, pen1, g);
		}

		/// <summary>
		/// 重绘Adorner
		/// </summary>
		protected virtual void UpdatePosition()
		{
			try
			{
				// Parent is a layer only after the adorner has been added to one; before that,
				// Rect and offset changes are stored without a redraw.
				AdornerLayer adornerLayer = this.Parent as AdornerLayer;
				if (adornerLayer != null)
				{
					adornerLayer.Update(this._adornedElement);
				}
			}
			catch (Exception)
			{ }// 防止当左右Adorner距离太近从而导致入点大于出点的时候程序认为传入的操作不正确而崩溃
		}
	}
}
