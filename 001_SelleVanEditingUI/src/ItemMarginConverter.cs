/*
 * Computes the top-left margin of a moved and scaled item inside a preview area from ten doubles.
 * These are preview width and height, item width and height, original X and Y offset, original X
 * and Y scale, and current X and Y scale. The offsets and the scale product are fractions of the
 * item size. They are applied to a starting position that centers the item in the preview. Any
 * cast failure gives null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class ItemMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            try
            {
                double actPreviewWidth = (double)values[0];
                double actPreviewHeight = (double)values[1];
                double actItemWidth = (double)values[2];
                double actItemHeight = (double)values[3];
                double itemOrigXOffset = (double)values[4];
                double itemOrigYOffset = (double)values[5];
                double itemOrigXScale = (double)values[6];
                double itemOrigYScale = (double)values[7];
                double itemCurXScale = (double)values[8];
                double itemCurYScale = (double)values[9];
                double origXOffset = ((double)actPreviewWidth - actItemWidth) / 2d;
                double origYOffset = ((double)actPreviewHeight - actItemHeight) / 2d;

                //已经移动后的预览控件左上角相对预览控件的左上角的偏移量
                double curXOffset = origXOffset + ((double)actItemWidth * itemOrigXOffset);
                // Example: a preview of 800 and an item of 400 center at 200. An offset of 0.1
                // adds 40, giving 240. A current scale of 1 times an original scale of 0.2
                // subtracts 80, giving 160.
                curXOffset -= (double)actItemWidth * itemCurXScale * itemOrigXScale;

                // The vertical margin follows the same steps using the height values.
                double curYOffset = origYOffset + ((double)actItemHeight * itemOrigYOffset);
                curYOffset -= (double)actItemHeight * itemCurYScale * itemOrigYScale;

                return new Thickness(curXOffset, curYOffset, 0, 0);
            }
            catch
            {
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
