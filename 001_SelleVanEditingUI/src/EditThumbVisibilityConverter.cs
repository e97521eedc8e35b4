/*
 * Decides whether an edit thumb is Visible or Hidden from a two-value binding: a ToolButtonValue
 * and a flag. An unset or true flag hides it. A converter parameter naming a defined
 * ToolButtonValue shows it only for that tool; otherwise it shows for Edit and Pan. Any exception
 * in casting or parsing falls through to Hidden.
 */
using SelleVan.Common;
using System;
using System.Windows;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// EditThumbVisibilityConverter used to display the Split, trim Thumb
    /// </summary>
    public class EditThumbVisibilityConverter : IMultiValueConverter
    {        
         #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
        {
            try
            {
                if (DependencyProperty.UnsetValue == values[1])
                {
                    return Visibility.Hidden;
                }

                // The flag is parsed from its text, so a bool or the strings "True"/"False" work;
                // a null value or other text throws and ends up Hidden through the catch.
                if (bool.Parse(values[1].ToString()))
                {
                    return Visibility.Hidden;
                }

                // Enum.IsDefined matches a string parameter against member names, so "Edit"
                // selects that tool; a parameter of an unsupported type throws and is caught.
                if (parameter != null && Enum.IsDefined(typeof(ToolButtonValue), parameter))
                {
                    return (ToolButtonValue)Enum.Parse(typeof(ToolButtonValue), parameter.ToString()) == (ToolButtonValue)values[0] ? Visibility.Visible : Visibility.Hidden;
                }

                return ((ToolButtonValue)values[0] == ToolButtonValue.Edit || (ToolButtonValue)values[0] == ToolButtonValue.Pan) ? Visibility.Visible : Visibility.Hidden;
            }
            catch { }

            return Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("EditThumbVisibilityConverter only support OneWay Binding");
        }

        #endregion    
    }
}
