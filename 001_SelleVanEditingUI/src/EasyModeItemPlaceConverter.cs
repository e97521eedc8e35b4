using System;
using System.Globalization;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Places the storyboard's items through EasyModeConstant. Values are the item's start time,
    /// its duration and the storyboard's height (EasyModeUIHeight); further values (the zoom) only
    /// make the binding update. The parameter picks the result: "VideoWidth" a clip's width,
    /// "TileHeight" a clip tile's height, "Left" and "Width" the place of a music item on its track.
    /// </summary>
    public class EasyModeItemPlaceConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0d;
            try
            {
                long startTime = (long)values[0];
                long duration = (long)values[1];
                double height = (double)values[2];
                switch (parameter as string)
                {
                    case "VideoWidth":
                        result = EasyModeConstant.GetVideoItemUIWidth(duration, height);
                        break;
                    case "TileHeight":
                        result = EasyModeConstant.GetNoEasyItemUIHeight(height);
                        break;
                    case "Left":
                        result = EasyModeConstant.GetMarginFromTime(startTime, height);
                        break;
                    case "Width":
                        result = EasyModeConstant.GetMarginFromTime(startTime + duration, height, true) - EasyModeConstant.GetMarginFromTime(startTime, height);
                        break;
                }
            }
            catch
            {
                // Not laid out yet or a value unset: the item takes no room.
            }
            return double.IsNaN(result) || double.IsInfinity(result) || result < 0 ? 0d : result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("EasyModeItemPlaceConverter only support OneWay Binding");
        }
    }
}
