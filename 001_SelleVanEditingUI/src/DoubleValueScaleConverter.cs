/*
 * Multiplies a bound double by a double converter parameter. Both must be boxed doubles, so a
 * parameter given as text fails the cast and throws. A null on either side gives 0. The conversion
 * is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class DoubleValueScaleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && parameter != null)
            {
                var doubleValue = (double)value;
                var doubleParameter = (double)parameter;
                return doubleValue * doubleParameter;
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
