/*
 * Maps a bool to opacity for bindings: true gives fully transparent (0.0) and false fully opaque
 * (1.0), so the element keeps its layout space but is not seen.
 */
using System;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// implement an IValueConverter to count the opacity counter
    /// </summary>
    public class CounterBoolToOpacityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if((bool)value)
                return 0.0;
            else
                return 1.0;
        }

        /// <summary>
        /// Throws when called, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
