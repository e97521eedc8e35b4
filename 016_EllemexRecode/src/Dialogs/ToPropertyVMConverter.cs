/*
 * Turns any non-null bound value into the Properties list of a new ObjectPropertiesVM built over
 * it, for one-way display. Null stays null, and converting back throws NotSupportedException.
 */
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.ViewModels;
using System;
using System.Windows.Data;

namespace Ellemex.Recode.Dialogs
{
    public class ToPropertyVMConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value != null ? new ObjectPropertiesVM(value).Properties : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
