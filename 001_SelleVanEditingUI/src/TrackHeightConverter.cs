/*
 * Turns a TrackHeight choice into a pixel height for timeline tracks. One converter returns a
 * double, the other a GridLength for grid rows. Both fall back to 20 when the bound values cannot
 * be cast, and Custom takes its height from the second bound value.
 */
using SelleVan.Editing;
using System;
using System.Windows;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    [ValueConversion(typeof(TrackHeight), typeof(double))]
    public class TrackHeightConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 20;

            try
            {
                TrackHeight heightValue = (TrackHeight)values[0];
                double LargeTrackHeight = (double)values[1];
                TrackViewModelType trackType = (TrackViewModelType)values[2];

                // Custom uses the bound value; every other choice is looked up by TrackHeight and
                // track type through TimeLineConstant.GetTrackHeightByType.
                result = heightValue == TrackHeight.Custom ? LargeTrackHeight : TimeLineConstant.GetTrackHeightByType(heightValue, trackType);
            }
            catch { }

            if (result == 0)
            {
                // A zero height returns Binding.DoNothing, which leaves the target's current value
                // in place.
                return Binding.DoNothing;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("TrackHeightConverter only support OneWay Binding");
        }

        #endregion
    }

    [ValueConversion(typeof(TrackHeight), typeof(GridLength))]
    public class TrackGridHeightConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 20;

            try
            {
                TrackHeight heightValue = (TrackHeight)values[0];
                double LargeTrackHeight = (double)values[1];

                // Small, Normal and Large use fixed heights of 20, 60 and 80 here rather than the
                // per-type lookup, and any other enum value keeps 20. With no zero check, a Custom
                // height of 0 yields a zero-height row.
                switch (heightValue)
                {
                    case TrackHeight.Small:
                        result = 20;
                        break;
                    case TrackHeight.Normal:
                        result = 60;
                        break;
                    case TrackHeight.Large:
                        result = 80;
                        break;
                    case TrackHeight.Custom:
                        result = LargeTrackHeight;
                        break;

                }
            }
            catch { }

            // GridLength(double) makes a row sized in pixels.
            return new GridLength(result);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("TrackHeightConverter only support OneWay Binding");
        }

        #endregion
    }
}
