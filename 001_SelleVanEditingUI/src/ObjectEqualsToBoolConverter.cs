using System;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Compare the two parameter, and return result in bool value.
    /// note it is a 1-WAY binding converter, as it's hard to convert back bool to two target
    /// </summary>
    public class ObjectEqualsToBoolConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return object.Equals(values[0], values[1]);
            }
            catch
            { }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
