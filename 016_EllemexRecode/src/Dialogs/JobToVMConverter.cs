/*
 * Wraps a bound IMediaSource in a new MediaSourceDebugVM for WPF data binding. Any other value,
 * null included, converts to null, and converting back throws NotSupportedException.
 */
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.ViewModels;
using System;
using System.Windows.Data;

namespace Ellemex.Recode.Dialogs
{
    public class JobToVMConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IMediaSource mediaSource = value as IMediaSource;
            if (mediaSource == null)
            {
                return(null);
            }
            else
            {
                return new MediaSourceDebugVM(mediaSource);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a binding that uses this converter must not push values back to its
            // source.
            throw new NotSupportedException();
        }
    }
}
