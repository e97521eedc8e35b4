/*
 * Maps a FrameStruct value to its localized label: Interlaced and Progressive get their own
 * strings, any other value the unknown string, and an unresolved binding null.
 */
using SelleVan.Common;
using SelleVan.NVResources;
using System;
using System.Windows.Data;
using System.Windows;

namespace SelleVan.EditingUI
{
    public class PreTrimFrameStructConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
            {
                return null;
            }

            // The bound value must be a boxed FrameStruct for this unboxing cast to succeed.
            FrameStruct frameStruct = (FrameStruct)value;
            if (frameStruct == FrameStruct.Interlaced)
            {
                return string.Format(Strings.Interlaced);
            }

            if (frameStruct == FrameStruct.Progressive)
            {
                return string.Format(Strings.Progressive);
            }

            return string.Format(Strings.Unknown);

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("PreTrimFrameStructConverter only supports one way binding");
        }
    }
}
