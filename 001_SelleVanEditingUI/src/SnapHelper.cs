/*
 * Stores snap candidates grouped by a shared coordinate and turns a group into a drawable guide
 * segment. SnapPosition holds one candidate's kind and endpoints. PositionSnapGroup collects
 * candidates at one Position and builds a SnapLine spanning them. ObjectSnapGroup gathers several
 * such groups under one SnapOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace SelleVan.EditingUI
{
	#region internal structures

	internal class SnapPosition
	{
		/// <summary>
		/// GetSnapLine reads only StartPoint for Point entries but both points for Line entries.
		/// </summary>
		public SnapPositionType Type { get; set; }

		public Point StartPoint { get; set; }
		public Point EndPoint { get; set; }

		public SnapPosition(SnapPositionType type)
		{
			Type = type;
		}
	}

	internal class PositionSnapGroup
	{
		public PositionSnapGroup()
		{
			_snapGroup = new List<SnapPosition>();
		}

		public double Position { get; set; }
		public double Offset { get; set; }
		public SnapSourceType SourceType { get; set; }
		public List<SnapPosition> SnapGroup { get { return _snapGroup; } }

		/// <summary>
		/// Returns null unless a member is a Line, Point or GuideLine; GuideLine members add no
		/// extent. Horizontal spans min to max X at y = Position, vertical spans min to max Y at x
		/// = Position. Example: Point at x=5 and Line from x=2 to x=9 give
		/// (2,Position)–(9,Position).
		/// </summary>
		public SnapLine GetSnapLine(SnapOrientation orientation)
		{
			bool visualsFound = false;
			foreach (var element in SnapGroup)
			{
				if (element.Type == SnapPositionType.Line ||
					element.Type == SnapPositionType.Point ||
					element.Type == SnapPositionType.GuideLine)
				{
					visualsFound = true;
					break;
				}
			}

			if (visualsFound == false)
				return null;

			if (orientation == SnapOrientation.Horizontal)
			{
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double lineY = Position;
				foreach (var element in SnapGroup)
				{
					if (element.Type == SnapPositionType.Point)
					{
						minX = Math.Min(minX, element.StartPoint.X);
						maxX = Math.Max(maxX, element.StartPoint.X);
					}
					else if (element.Type == SnapPositionType.Line)
					{
						minX = Math.Min(minX, element.StartPoint.X);
						maxX = Math.Max(maxX, element.StartPoint.X);
						minX = Math.Min(minX, element.EndPoint.X);
						maxX = Math.Max(maxX, element.EndPoint.X);
					}
				}

				return new SnapLine(new Point(minX, lineY), new Point(maxX, lineY));
			}
			else if (orientation == SnapOrientation.Vertical)
			{
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				double lineX = Position;
				foreach (var element in SnapGroup)
				{
					if (element.Type == SnapPositionType.Point)
					{
						minY = Math.Min(minY, element.StartPoint.Y);
						maxY = Math.Max(maxY, element.StartPoint.Y);
					}
					else if (element.Type == SnapPositionType.Line)
					{
						minY = Math.Min(minY, element.StartPoint.Y);
						maxY = Math.Max(maxY, element.StartPoint.Y);
						minY = Math.Min(minY, element.EndPoint.Y);
						maxY = Math.Max(maxY, element.EndPoint.Y);
					}
				}

				return new SnapLine(new Point(lineX, minY), new Point(lineX, maxY));
			}

			// Any other orientation value yields no line.
			return null;
		}

		private List<SnapPosition> _snapGroup;
	}

	internal class ObjectSnapGroup
	{
		public ObjectSnapGroup()
		{
			_snapGroup = new List<PositionSnapGroup>();
		}

		public double SnapOffset { get; set; }
		public List<PositionSnapGroup> SnapPosition { get { return _snapGroup; } }

		private List<PositionSnapGroup> _snapGroup;
	}

	#endregion
}
