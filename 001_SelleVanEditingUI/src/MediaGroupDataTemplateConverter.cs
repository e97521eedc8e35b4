/*
 * Chooses the data template for a media group from a multi-binding of the current AssetsViewMode
 * and an element used for resource lookup. Both thumbnail modes share one template, and list mode
 * has its own. The two templates are found by key on first use and cached in static fields shared
 * by all instances, so later calls ignore the element passed in. Dispose clears them so the next
 * Convert looks them up again.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    #region Media groups data template converter

    /// <summary>
    /// Converter to convert the media groups data template.
    /// </summary>
    public class MediaGroupDataTemplateConverter : IMultiValueConverter
    {
        /// <summary>
        /// Stays null until a list-mode lookup returns a DataTemplate, and is reused after that.
        /// </summary>
        private static DataTemplate _listViewModeTemplate;

        private static DataTemplate _thumbnailViewModeTemplate;

        /// <summary>
        /// Convert the list view mode and thumbnail view mode.
        /// </summary>
        /// <param name="values">Parameter lists.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Current culture.</param>
        /// <returns>Data template.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values[0] == DependencyProperty.UnsetValue
                    || values[1] == DependencyProperty.UnsetValue)
                {
                    // Unresolved inputs yield UnsetValue, which makes the binding use its
                    // FallbackValue or the property's default.
                    return DependencyProperty.UnsetValue;
                }

                AssetsViewMode viewMode = (AssetsViewMode)values[0];

                FrameworkElement mediaAssetsControl = values[1] as FrameworkElement;

                switch (viewMode)
                {
                    case AssetsViewMode.ThumbnailMode:
                    // Small thumbnail mode reuses the full thumbnail group template; the sizing
                    // converters tell the two modes apart by their 0.75 scale.
                    case AssetsViewMode.SmallThumbnailMode:
                        if (_thumbnailViewModeTemplate == null)
                        {
                            _thumbnailViewModeTemplate = mediaAssetsControl.FindResource(
                            "GroupThumbnailViewTemplate") as DataTemplate;
                        }
                        return _thumbnailViewModeTemplate;

                    case AssetsViewMode.ListMode:
                        if (_listViewModeTemplate == null)
                        {
                            _listViewModeTemplate = mediaAssetsControl.FindResource(
                            "GroupListViewTemplate") as DataTemplate;
                        }
                        return _listViewModeTemplate;
                }
            }
            catch
            {
            }

            // Reached for a view mode with no case, or when the cast or FindResource throws,
            // including on a null element during the first lookup.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target types.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Current culture.</param>
        /// <returns>Nothing.</returns>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static void Dispose()
        {
            _listViewModeTemplate = null;

            _thumbnailViewModeTemplate = null;
        }
    }
    #endregion
}
