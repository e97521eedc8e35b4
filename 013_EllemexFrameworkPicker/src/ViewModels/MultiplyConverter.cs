/*
 * Binding converter that multiplies the bound value by the converter parameter and divides by it
 * on the way back, reading both as doubles in the invariant culture. A null value or parameter, or
 * a value that cannot be cast, yields the integer 0 instead of an error.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ellemex.Framework.Picker.ViewModels
{
    public class MultiplyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null || parameter == null)
                    return 0;

                // For example, value 200 with parameter "0.5" gives 100.0; the parameter is parsed
                // with a dot as the decimal separator, whatever the UI culture.
                return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) *
                    System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException)
            {
                // Only InvalidCastException is caught here; other conversion exceptions, such as
                // FormatException for a non-numeric string, propagate to the caller.
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null || parameter == null)
                    return 0;

                // A zero parameter gives infinity or NaN rather than an exception, since this is
                // double arithmetic.
                return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) /
                    System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException)
            {
                return 0;
            }
        }
        #endregion
    }
}
