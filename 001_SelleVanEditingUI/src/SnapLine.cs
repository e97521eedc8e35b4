/*
 * Endpoints of a snap guide segment; the internal orientation Type is not set by the constructor.
 */
using System;
using System.Windows;

namespace SelleVan.EditingUI
{
	public class SnapLine
	{
		public SnapLine(Point start, Point end)
		{
			StartPoint = start;
			EndPoint = end;
		}

		public Point StartPoint { get; set; }
		public Point EndPoint { get; set; }

		internal SnapOrientation Type { get; set; }
	}
}
