/*
 * Multiplies a resize scale by an item's current scale. On any non-double input it returns
 * DependencyProperty.UnsetValue, which makes the binding fall back to its fallback value.
 * ConvertBack returns null.
 */
using SelleVan.Common;
using System;
using System.Windows;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class RoundScaleValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double resizeScale = (double)values[0];
                double itemCurScale = (double)values[1];

                return resizeScale * itemCurScale;
            }
            catch { }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
