/*
 * Turns a value into true when it equals the converter parameter, and turns true back into that
 * parameter, so a boolean target can select one value.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class ValueEqualsParameterToBooleanConverter : IValueConverter
    {
        public object DefaultValue { get; set; }

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (parameter is string && value != null)
            {
                // With a string parameter the value is compared by its text, so the int 3 matches
                // "3".
                return Equals(value.ToString(), parameter);
            }
            else
            {
                return Equals(value, parameter);
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return parameter;
            }
            else
            {
                // False or a non-bool value writes DefaultValue back to the source.
                return this.DefaultValue;
            }
        }
    }
}
