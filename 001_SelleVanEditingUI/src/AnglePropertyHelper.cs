using System;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// This class provides helper method for Angle Slider UI
	/// </summary>
	public static class AnglePropertyHelper
	{
		static readonly double PerRadianDegree = 180.0 / Math.PI;
		static readonly double TwoPIValue = 2 * Math.PI;

		/// <summary>
		/// Converts the angle in EE framwork to the angle in Slider UI
		/// </summary>
		/// <param name="radianEE">Angle in EE</param>
		public static double ConvertToUIAngle(double radianEE)
		{
			double RadianUI = radianEE;

			double angleRadian = radianEE;

			// Shifts by whole turns into [0, 2π], within the DoubleUtilities tolerance; angles
			// already in range are only scaled to degrees.
			if (radianEE < 0)
			{
				do
				{
					angleRadian = angleRadian + TwoPIValue;
				} while (!(DoubleUtilities.GreaterThanOrClose(angleRadian, 0) && DoubleUtilities.LessThanOrClose(angleRadian, TwoPIValue)));
				RadianUI = angleRadian;
			}
			else if (radianEE > TwoPIValue)
			{
				do
				{
					angleRadian = angleRadian - TwoPIValue;
				} while (!(DoubleUtilities.GreaterThanOrClose(angleRadian, 0) && DoubleUtilities.LessThanOrClose(angleRadian, TwoPIValue)));
				RadianUI = angleRadian;
			}
			// Example: -π/2 becomes 3π/2, returned as 270 degrees.
			return RadianUI * PerRadianDegree;
		}

		/// <summary>
		/// Converts the angle in UI framwork to the angle in EE
		/// </summary>
		/// <param name="angleUI">Angle in UI</param>
		public static double ConvertToEERadian(double angleUI)
		{
			double angleEE = angleUI / PerRadianDegree;

			double angleRadian = angleEE;

			// Folds into [-π, π] by whole turns. Example: 270 degrees is 3π/2 radians and becomes
			// -π/2.
			if (angleEE < -Math.PI)
			{
				do
				{
					angleRadian = angleRadian + TwoPIValue;
				} while (!(DoubleUtilities.LessThanOrClose(Math.Abs(angleRadian), Math.PI)));
				angleEE = angleRadian;
			}
			else if (angleEE > Math.PI)
			{
				do
				{
					angleRadian = angleRadian - TwoPIValue;
				} while (!(DoubleUtilities.LessThanOrClose(Math.Abs(angleRadian), Math.PI)));
				angleEE = angleRadian;
			}
			return angleEE;
		}
	}
}
