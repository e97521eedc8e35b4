/*
 * Formats an IConvertible byte count with 1024-based units up to TB; anything else gives an empty
 * string, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ellemex.Recode.Converters
{
    /// <summary>
    /// Shows a size in bytes with the largest unit that keeps it at 1 or more (1536 gives "1.5 KB").
    /// </summary>
    public class FileSizeToStringConverter : IValueConverter
    {
        private static readonly string[] Units = { "Bytes", "KB", "MB", "GB", "TB" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IConvertible))
            {
                return string.Empty;
            }
            double size = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            int unit = 0;
            // Divides by 1024 until the size is below 1024 or the unit is TB: 1536 gives 1.5 in
            // KB, and 2048 TB stays "2048 TB".
            while (size >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            // Bytes show no decimals, while larger units show at most one, so 1048576 gives "1 MB"
            // and 1572864 gives "1.5 MB".
            return unit == 0
                ? string.Format(culture, "{0:0} {1}", size, Units[unit])
                : string.Format(culture, "{0:0.#} {1}", size, Units[unit]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
