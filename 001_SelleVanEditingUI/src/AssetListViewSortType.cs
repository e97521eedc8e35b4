/*
 * Provides two small static helpers for asset lists: a three-way comparison of LabelType values
 * whose sign flips for descending order, and a group-header text that falls back to the localized
 * "other" group name when the group value is null or empty.
 */
using System.Windows;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.NVResources;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// 标签类型排序规则
    /// </summary>
    public class LableTypeCompare
    {
        /// <summary>
        /// 标签类型排序
        /// </summary>
        /// <param name="x">左值</param>
        /// <param name="y">右值</param>
        /// <param name="direction">排序规则，降序、升序、不排序</param>
        /// <returns></returns>
        public static int Compare(LabelType x, LabelType y, MediaSortDirection direction)
        {
            int result = -1;
            if (x == y)
            {
                result = 0;
            }
            else
            {
                result = x > y ? 1 : -1;
                // Only Descending reverses the sign; every other direction keeps ascending order.
                // Example: x above y gives 1, or -1 when descending, and equal values give 0 in
                // any direction.
                if (direction == MediaSortDirection.Descending)
                {
                    result *= -1;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// 资源分组名称输出
    /// </summary>
    public class CommonGroupDescription
    {
        public static string GetGroupDescription(string groupValue)
        {
            if (!string.IsNullOrEmpty(groupValue))
            {
                return groupValue;
            }

            return Strings.AssetsManagerNameGroupOther;          
        }
    }

}
