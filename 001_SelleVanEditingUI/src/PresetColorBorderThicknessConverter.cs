/*
 * Turns a brush into a border Thickness for a one-way binding. The colors White, WhiteSmoke and
 * GreenMint get a one-unit border on every side, while an unset value or any other color gets
 * none.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;


namespace SelleVan.EditingUI
{
	/// <summary>
	/// control the color border thickness according to PresetColors's Background
	/// </summary>
	public class PresetColorBorderThicknessConverter : IValueConverter
	{
		public Object Convert(Object value, Type targetType,
							   Object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == DependencyProperty.UnsetValue)
				return new Thickness(0, 0, 0, 0);

			// Only a SolidColorBrush is handled here; the cast throws for any other brush type.
			Color color = ((SolidColorBrush)value).Color;

			// Color equality compares all four ARGB channels, and these strings parse as fully
			// opaque, so a translucent white brush falls through to zero thickness.
			if (color.Equals((Color)ColorConverter.ConvertFromString("#FFFFFF"))) //White
				return new Thickness(1, 1, 1, 1);
			if (color.Equals((Color)ColorConverter.ConvertFromString("#FBFCFC"))) //WhiteSmoke
				return new Thickness(1, 1, 1, 1);
			if (color.Equals((Color)ColorConverter.ConvertFromString("#D3E3D1"))) //GreenMint
				return new Thickness(1, 1, 1, 1);
			return new Thickness(0, 0, 0, 0);
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException("PresetColorBorderThicknessConverter just support OneWay converter!");
		}

	}
}
