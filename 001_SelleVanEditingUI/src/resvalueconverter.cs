/*
 * Turns a VideoResolution binding value into a bool by comparing it with the resolution passed as
 * the converter parameter, and turns it back again. The first two converters return true on a
 * match and the third returns true on a mismatch. All three share the same ConvertBack, which
 * yields the parameter for true and VideoResolution.Invalid for false.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SelleVan.Common;
using MigratedAS = SelleVan.Common.AppSolution;
using MigratedResString = SelleVan.NVResources.Strings;

namespace SelleVan.EditingUI
{
    [ValueConversion(typeof(VideoResolution), typeof(bool))]
    public class BoolToResolutionConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // If value or parameter is null or not a VideoResolution, the cast throws and the
                // empty catch turns that into a null result instead of a bool.
                VideoResolution resolution = (VideoResolution)value;
                VideoResolution vre = (VideoResolution)parameter;

                return resolution == vre;
            }
            catch
            {
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            VideoResolution vre = (VideoResolution)parameter;
            // There is no try here, so a value or parameter that can't be cast throws. A false
            // value writes VideoResolution.Invalid back to the source rather than leaving it
            // unchanged.
            return ((bool)value) ? vre : VideoResolution.Invalid;
        }
    }

    [ValueConversion(typeof(VideoResolution), typeof(bool))]
    public class ResolutionToEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                VideoResolution resolution = (VideoResolution)value;
                VideoResolution vre = (VideoResolution)parameter;

                return resolution == vre;
            }
            catch { }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            VideoResolution vre = (VideoResolution)parameter;
            return ((bool)value) ? vre : VideoResolution.Invalid;
        }
    }

    [ValueConversion(typeof(VideoResolution), typeof(bool))]
    public class ReverseResolutionToEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                VideoResolution resolution = (VideoResolution)value;
                VideoResolution vre = (VideoResolution)parameter;

                // Inverted test: true whenever the bound resolution differs from the parameter.
                return resolution != vre;
            }
            catch { }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            VideoResolution vre = (VideoResolution)parameter;
            return ((bool)value) ? vre : VideoResolution.Invalid;
        }
    }
}
