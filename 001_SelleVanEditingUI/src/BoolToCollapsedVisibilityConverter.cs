/*
 * Maps a bool to visibility for bindings: true gives Visible, false gives Collapsed, so the hidden
 * element also gives up its layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class BoolToCollapsedVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a bool; null or any other type makes the cast throw.
            if((bool)value)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
