/*
 * Lets a WPF binding turn a menu item into a boolean: the value counts as true only when it is a
 * DVD category whose Type is TopLevel.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Ellemex.Recode.Base;
using Ellemex.Recode.Resources;
using Ellemex.Recode.Contracts;
using Ellemex.Recode.Helper;

using CommonContracts = Ellemex.Recode.CommonContracts;
using GAnalyticsKeyWord = Ellemex.Recode.Helper.GoogleAnalytics.GAnalyticsKeyWord;
using Logger = Ellemex.Recode.Common.EllemexRecodeLogger;


namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// Returns true if the value is a top-level menu category, else false.
    /// </summary>
    public class IsTopLevelMenuToBooleanConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Any other object, including null, yields false, because the is-check fails before Type
        /// is read; parameter and culture are ignored.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // plain conversion
            return ((value is CommonContracts.IDvdCategory) && ((value as CommonContracts.IDvdCategory).Type == CommonContracts.DvdCategoryType.TopLevel));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: binding back throws.
            throw new NotImplementedException();
        }
    }
}
