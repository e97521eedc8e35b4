using System;
using System.Globalization;
using System.Windows.Data;

namespace Ellemex.Recode.Converters
{
    /// <summary>
    /// Shows a sampling rate in Hz (a number or an AudioSamplingRate member) as kHz (44100 gives
    /// "44.1 kHz").
    /// </summary>
    public class SamplingRateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible))
            {
                return string.Empty;
            }
            double hertz = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return string.Format(culture, "{0:0.0##} kHz", hertz / 1000);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
