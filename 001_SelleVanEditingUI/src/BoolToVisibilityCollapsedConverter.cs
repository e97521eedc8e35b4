/*
 * Inverse of the bool-to-collapsed mapping: true collapses the element and false shows it, so one
 * flag can hide one control while showing another.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace SelleVan.EditingUI
{
    public class BoolToVisibilityCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,object parameter,CultureInfo culture)
        {
            if((bool)value)
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType,object parameter,CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
