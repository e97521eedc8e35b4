/*
 * Three converters scale the layout values of asset thumbnails by view mode. Small-thumbnail mode
 * multiplies by 0.75, 0.5 or 0.9 depending on the class, and every other mode keeps a factor of 1.
 * The target type decides what is scaled: a Thickness or Size taken from the converter parameter,
 * or a number parsed from it, with fixed pixel offsets added in small mode. Conversion is one-way
 * only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// This variant uses a factor of 0.75 in small mode and also lowers the top margin.
	/// </summary>
	public class ViewModeAdapterConverter : IValueConverter
	{
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed AssetsViewMode. A null or any other type makes the cast
			// throw.
			AssetsViewMode mode = (AssetsViewMode)value;
			double viewModeFactor = 1.0;
			switch (mode)
			{
				case AssetsViewMode.SmallThumbnailMode:
					viewModeFactor = 0.75;
					break;
				default:
					viewModeFactor = 1.0;
					break;
			}

			if (targetType == typeof(Thickness))
			{
				// Thickness is a struct, so scaling this unboxed copy leaves the parameter object
				// unchanged.
				Thickness margin = (Thickness)parameter;
				margin.Left *= viewModeFactor;
				margin.Top *= viewModeFactor;
				// The top margin is reduced by 1 after scaling, in every mode and only in this
				// class. For example, Thickness(8,8,8,8) becomes (6,5,6,6) in small mode and
				// (8,7,8,8) otherwise.
				margin.Top -= 1;
				margin.Right *= viewModeFactor;
				margin.Bottom *= viewModeFactor;
				return margin;
			}

			if (targetType == typeof(Size))
			{
				Size size = (Size)parameter;
				// In small mode, the height gains 8 after scaling. For example, Size(100,80)
				// becomes (75,68), and it is unchanged in other modes.
				double delt = (mode == AssetsViewMode.SmallThumbnailMode) ? 8 : 0;
				return new Size(size.Width * viewModeFactor, size.Height * viewModeFactor + delt);
			}

			if (targetType == typeof(double))
			{
				double delt = (mode == AssetsViewMode.SmallThumbnailMode) ? 4 : 0;
				// The parameter is parsed with the invariant culture, so "12.5" reads the same
				// under any UI culture. For example, "20" gives 19 in small mode and 20 otherwise.
				return System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture) * viewModeFactor + delt;
			}

			// Any other target type gives null.
			return null;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
	/// <summary>
	/// This variant halves values in small mode and has no top-margin adjustment. For example,
	/// Size(100,80) becomes (50,46), and a double parameter of 20 becomes 12.
	/// </summary>
	public class ViewModeAdapterConverterSmall : IValueConverter
	{
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			AssetsViewMode mode = (AssetsViewMode)value;
			double viewModeFactor = 1.0;
			switch (mode)
			{
				case AssetsViewMode.SmallThumbnailMode:
					viewModeFactor = 0.5;
					break;
				default:
					viewModeFactor = 1.0;
					break;
			}

			if (targetType == typeof(Thickness))
			{
				Thickness margin = (Thickness)parameter;
				margin.Left *= viewModeFactor;
				margin.Top *= viewModeFactor;
				margin.Right *= viewModeFactor;
				margin.Bottom *= viewModeFactor;
				return margin;
			}

			if (targetType == typeof(Size))
			{
				Size size = (Size)parameter;
				// Here the height offset in small mode is 6, not 8.
				double delt = (mode == AssetsViewMode.SmallThumbnailMode) ? 6 : 0;
				return new Size(size.Width * viewModeFactor, size.Height * viewModeFactor + delt);
			}

			if (targetType == typeof(double))
			{
				double delt = (mode == AssetsViewMode.SmallThumbnailMode) ? 2 : 0;
				return System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture) * viewModeFactor + delt;
			}

			return null;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
	/// <summary>
	/// This variant uses a factor of 0.9 in small mode, with the same offsets as the small variant.
	/// For example, Size(100,80) becomes (90,78), and a parameter of 20 gives 18+2=20.
	/// </summary>
	public class ViewModeAdapterConverterBig : IValueConverter
	{
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			AssetsViewMode mode = (AssetsViewMode)value;
			double viewModeFactor = 1.0;
			switch (mode)
			{
				case AssetsViewMode.SmallThumbnailMode:
					viewModeFactor = 0.9;
					break;
				default:
					viewModeFactor = 1.0;
					break;
			}

			if (targetType == typeof(Thickness))
			{
				Thickness margin = (Thickness)parameter;
				margin.Left *= viewModeFactor;
				margin.Top *= viewModeFactor;
				margin.Right *= viewModeFactor;
				margin.Bottom *= viewModeFactor;
				return margin;
			}

			if (targetType == typeof(Size))
			{
				Size size = (Size)parameter;
				double delt = (mode == AssetsViewMode.SmallThumbnailMode) ? 6 : 0;
				return new Size(size.Width * viewModeFactor, size.Height * viewModeFactor + delt);
			}

			if (targetType == typeof(double))
			{
				double delt = (mode == AssetsViewMode.SmallThumbnailMode) ? 2 : 0;
				return System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture) * viewModeFactor + delt;
			}

			// Only Thickness, Size and double targets are converted. Anything else gives null.
			return null;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
