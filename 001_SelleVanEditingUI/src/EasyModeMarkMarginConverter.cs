/*
 * Two one-way multi-value converters for placing marks on an easy-mode strip. The first turns a
 * time into a left margin: the inputs are current time, left time, total duration and total UI
 * width, and the result is (cur - left) / duration * width truncated to whole pixels; 150, 100,
 * 200 and 400 give 100. A width of zero or less gives a zero margin. The second takes two such
 * margins and returns the gap between their Left values, clamped at 0, as a canvas width.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace SelleVan.EditingUI
{
    public class EasyModeMarkMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            long curTime = (long)value[0];
            long leftTime = (long)value[1];
            long allDuration = (long)value[2];
            double allUIWidth = (double)value[3];
            if (allUIWidth <= 0)
            {
                return new Thickness(0, 0, 0, 0);
            }
            return new Thickness((long)((curTime - leftTime) / (double)allDuration * allUIWidth), 0, 0, 0);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("EasyModeMarkMarginConverter only support OneWay Binding");
        }
    }
    public class EasyModeMarkCanvasWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;
            Thickness margin0 = (Thickness)value[0];
            Thickness margin1 = (Thickness)value[1];
            result = margin1.Left - margin0.Left;
            return result >= 0 ? result : 0;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("EasyModeMarkMarginConverter only support OneWay Binding");
        }
    }
}
