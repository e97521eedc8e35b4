/*
 * Converters for WPF bindings that turn option enums into per-choice booleans, combine two
 * booleans, and turn an AVCHD medium mode into a localized label. The three enum-to-bool
 * converters share one pattern: Convert reports whether the bound value equals the
 * ConverterParameter, and ConvertBack writes the parameter back when the bool is true. Each
 * Convert catches any exception and returns null instead, so a wrong type, a missing parameter or
 * an unset value yields null rather than an exception from the binding.
 */
using System;
using System.Windows.Data;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Multi-value converter giving the logical AND of its first two bound values; values past
    /// index 1 are ignored, and ConvertBack throws NotSupportedException, so bindings using it must
    /// be one-way.
    /// </summary>
    public class BooleanAndOperationConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members


        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool valFirst = (bool)values[0];
                bool valSecond = (bool)values[1];

                // Both casts have already run by this point, so a non-bool or
                // DependencyProperty.UnsetValue in either slot, or fewer than two values, jumps to
                // the catch and returns null; true and false give false.
                return valFirst & valSecond;
            }
            catch (System.Exception)
            {

            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Lets one StretchType property drive a group of radio buttons: each button passes its own
    /// StretchType as ConverterParameter and is checked only when the bound value equals it.
    /// </summary>
    [ValueConversion(typeof(StretchType), typeof(bool))]
    public class BoolToStretchTypeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                StretchType v = (StretchType)value;
                StretchType p = (StretchType)parameter;

                return v == p;
            }
            catch (System.Exception)
            {

            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            StretchType v = (StretchType)parameter;

            // A checked button writes its parameter back; an unchecked one writes
            // default(StretchType), the enum's zero value.
            return ((bool)value) ? v : default(StretchType);
        }

        #endregion
    }

    /// <summary>
    /// Same equality-against-parameter pattern as the StretchType converter, applied to
    /// StretchOption.
    /// </summary>
    [ValueConversion(typeof(StretchOption), typeof(bool))]
    public class BoolToStretchOptionConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                StretchOption v = (StretchOption)value;
                StretchOption p = (StretchOption)parameter;

                return v == p;
            }
            catch (System.Exception)
            {

            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            StretchOption v = (StretchOption)parameter;

            return ((bool)value) ? v : default(StretchOption);
        }

        #endregion
    }

    /// <summary>
    /// Same pattern for ProjectType; ConvertBack likewise writes default(ProjectType) when the bool
    /// is false.
    /// </summary>
    [ValueConversion(typeof(ProjectType), typeof(bool))]
    public class BoolToProjectTypeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                ProjectType v = (ProjectType)value;
                ProjectType p = (ProjectType)parameter;

                return v == p;
            }
            catch (System.Exception)
            {

            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ProjectType v = (ProjectType)parameter;

            return ((bool)value) ? v : default(ProjectType);
        }

        #endregion
    }


    /// <summary>
    /// One-way converter from an AVCHDMedium_Mode value to a localized start-page label; modes with
    /// no case, null and DependencyProperty.UnsetValue all give null.
    /// </summary>
    public class AVCHDModeToStringConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // UnsetValue reaches a converter while a binding source is unresolved; testing it
                // here keeps that case out of the catch.
                if (value != null && value != System.Windows.DependencyProperty.UnsetValue)
                {
                    string retstr = null;
                    AVCHDMedium_Mode mode = (AVCHDMedium_Mode)value;
                    switch (mode)
                    {
                        case AVCHDMedium_Mode.HDD:
                            retstr = NVResources.Strings.StartPageDVD;
                            break;
                        case AVCHDMedium_Mode.HardDrive:
                            retstr = NVResources.Strings.StartPageHardDriveFolder;
                            break;
                        case AVCHDMedium_Mode.SD_Card:
                            retstr = NVResources.Strings.StartPageSDCard;
                            break;
                        case AVCHDMedium_Mode.USB_Stick:
                            retstr = NVResources.Strings.StartPageUSBStick;
                            break;
                        case AVCHDMedium_Mode.Memory_Stick:
                            retstr = NVResources.Strings.StartPageMemoryStick;
                            break;
                        default:
                            break;
                    }

                    return retstr;
                }
            }
            catch (System.Exception)
            {
                ;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Only support OneWay Binding");
        }
        #endregion
    }
}
