using System;
using System.Globalization;
using System.Windows.Data;

namespace Ellemex.Recode.Converters
{
    /// <summary>
    /// Shows a bit rate in bits per second (a number or an AudioBitRate member) as kbit/s or
    /// Mbit/s (128000 gives "128 kbit/s").
    /// </summary>
    public class BitrateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible))
            {
                return string.Empty;
            }
            double bitsPerSecond = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (bitsPerSecond >= 1000000)
            {
                return string.Format(culture, "{0:0.#} Mbit/s", bitsPerSecond / 1000000);
            }
            return string.Format(culture, "{0:0} kbit/s", bitsPerSecond / 1000);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
