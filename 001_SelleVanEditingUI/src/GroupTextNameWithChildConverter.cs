/*
 * Builds a tree group's header text as the folder name followed by its child count in parentheses.
 * In a portrait video project, an effects group counts only the children that can be shown in
 * portrait mode.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows;
    using SelleVan;
    using System.Linq;

    public class GroupTextNameWithChildConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue
                || values[1] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            // There is no try block here, so a non-string first value makes this cast throw out of
            // Convert.
            string folderName = (string)values[0];

            string childCountStr = "0";
            // A second value that is not this collection type leaves the count at "0".
            var childList = values[1] as ObservableCollection<Common.TreeViewItemViewModel>;
            if (childList != null)
            {
                if (TimelineSettingHelper.IsPortraitVideoProject == false)
                {
                    childCountStr = childList.Count.ToString();
                }
                else if(childList.Count > 0)
                { 
                    // Only the first child's type decides whether to filter; for example, five
                    // effect children of which three allow portrait mode give "Effects (3)".
                    if (childList[0] is EffectAssetViewModel)
                    {
                        childCountStr = childList.Count(item => item is EffectAssetViewModel && (item as EffectAssetViewModel).CanShowInPortraitMode).ToString();
                    } 
                    else
                    {
                        childCountStr = childList.Count.ToString();
                    }
                }
            }

            folderName = folderName + " (" + childCountStr + ")";
            return folderName;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
