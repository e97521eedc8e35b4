/*
 * Formats a TimeSpan, or any IConvertible number read as milliseconds, as hours:mm:ss for display;
 * anything else gives an empty string, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ellemex.Recode.Converters
{
    /// <summary>
    /// Shows a duration (a TimeSpan, or milliseconds as a number) as h:mm:ss.
    /// </summary>
    public class DurationToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan duration;
            if (value is TimeSpan)
            {
                duration = (TimeSpan)value;
            }
            else if (value is IConvertible)
            {
                // The number is read with the invariant culture, so the string "1500" is taken as
                // 1500 ms.
                duration = TimeSpan.FromMilliseconds(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            else
            {
                return string.Empty;
            }
            // TotalHours keeps hours from wrapping at a day: 90061000 ms (25 h 1 m 1 s) gives
            // "25:01:01". Fractions of a second are dropped.
            return string.Format(culture, "{0}:{1:00}:{2:00}", (int)duration.TotalHours, duration.Minutes, duration.Seconds);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
