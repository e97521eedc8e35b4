using System;
using System.Globalization;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Slider maximum with a floor of 1, so the pixel-to-value math never divides by 0. Only a
    /// boxed long is accepted; any other type gives 1. The result is a double, the type of
    /// Slider.Maximum: a binding drops a converted value of another type.
    /// </summary>
    public class PlayerSliderMaximumConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                try
                {
                    var longValue = (long)value;
                    return (double)Math.Max(1, longValue);
                }
                catch
                {
                }
            }

            return 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
