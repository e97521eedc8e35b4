/*
 * One-way converters that format pre-trim media info for display. The bitrate converter takes a
 * boxed long in bits per second and maps 0 to the localized "unknown" text. Otherwise it divides
 * by 1024 twice, rounding to two decimals at each step, and prints the largest unit whose value is
 * at least 1. For example, 3,000,000 gives 2929.69 and then 2.86, shown as "2.86Mbps", while 512
 * gives "512.00bps". The channel converter maps AudioChannel values to localized names, with
 * multi-channel counts prepended to the localized channel word. An unset binding value yields null
 * in both converters.
 */
using SelleVan.Common;
using SelleVan.NVResources;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class PreTrimBitrateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return null;

            double disp = (long)value;

            if (disp == 0)
            {
                return (string.Format(Strings.GetString("PreTrim.Unknown")));
            }

            // Rounding happens before each comparison, so 1019 rounds to 1.00 and shows as
            // "1.00Kbps" rather than in bps.
            double kbsDisp = Math.Round(disp / 1024.0, 2);
            double mbsDisp = Math.Round(kbsDisp / 1024.0, 2);
            if (mbsDisp >= 1)
            {
                return string.Format("{0:f2}Mbps", mbsDisp);
            }
            else if (kbsDisp >= 1)
            {
                return string.Format("{0:f2}Kbps", kbsDisp);
            }
            else
            {
                return string.Format("{0:f2}bps", disp);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("PreTrimBitrateConverter only supports one way binding");
        }
    }

    public class PreTrimAudioChannelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
                return null;

            AudioChannel audioChannel = (AudioChannel)value;

            switch (audioChannel)
            {
                case AudioChannel.Channel_Normal:
                    return (string.Format(Strings.Mono));
                case AudioChannel.Channel_Stereo:
                    return (string.Format(Strings.Stereo));
                case AudioChannel.Channel_Three:
                    return (string.Format("3" + Strings.ChannelNumber));
                case AudioChannel.Channel_Four:
                    return (string.Format("4" + Strings.ChannelNumber));
                case AudioChannel.Channel_Five:
                    return (string.Format("5" + Strings.ChannelNumber));
                case AudioChannel.Channel_Five_One:
                    return (string.Format("5.1" + Strings.ChannelNumber));
                default:
                    return (string.Format(Strings.GetString("PreTrim.Unknown")));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("PreTrimAudioChannelConverter only supports one way binding");
        }
    }
}
