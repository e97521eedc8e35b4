/*
 * Picks a preview DataTemplate for a media asset from a multi-binding whose first value is the
 * asset's MediaTypes value and whose second is an element used for resource lookup. Each template
 * is found by key once and then kept in a static field shared by every instance, so later calls
 * return the cached template whatever element they pass. Dispose clears all three so the next
 * Convert looks them up again.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using SelleVan.AssetsManager;

    #region Asset preview template converter

    /// <summary>
    /// Converter to convert the asset type to respective preview data template.
    /// </summary>
    public class AssetPreviewTemplateConverter : IMultiValueConverter
    {
        /// <summary>
        /// Stays null until a lookup by key returns a DataTemplate, so the getter below keeps
        /// retrying until then.
        /// </summary>
        private static DataTemplate _picturePreviewTemplate;

        private static DataTemplate _videoPreviewTemplate;

        private static DataTemplate _audioPreviewTemplate;

        /// <summary>
        /// Looks up the resource only while the cache is null; if the key's resource is not a
        /// DataTemplate, the 'as' cast yields null and the lookup runs again on the next call.
        /// </summary>
        private static DataTemplate GetPicturePreviewTemplate(FrameworkElement element)
        {
            if (_picturePreviewTemplate == null)
            {
                _picturePreviewTemplate = element.FindResource("PicturePreviewTemplate") as DataTemplate;
            }

            return _picturePreviewTemplate;
        }

        private static DataTemplate GetVideoPreviewTemplate(FrameworkElement element)
        {
            if (_videoPreviewTemplate == null)
            {
                _videoPreviewTemplate = element.FindResource("VideoPreviewTemplate") as DataTemplate;
            }

            return _videoPreviewTemplate;
        }

        private static DataTemplate GetAudioPreviewTemplate(FrameworkElement element)
        {
            if (_audioPreviewTemplate == null)
            {
                _audioPreviewTemplate = element.FindResource("AudioPreviewTemplate") as DataTemplate;
            }

            return _audioPreviewTemplate;
        }

        /// <summary>
        /// Convert the asset type preview into respective data template.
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
                // Either binding source not yet resolved gives null, so no template is applied.
                if (values[0] == DependencyProperty.UnsetValue
                    || values[1] == DependencyProperty.UnsetValue)
                {
                    return null;
                }

                // A boxed value of another type makes this cast throw, and the catch then returns
                // UnsetValue.
                MediaTypes mediaAssetType = (MediaTypes)values[0];

                FrameworkElement mediaAssetsControl = values[1] as FrameworkElement;

                DataTemplate dataTemplate = null;
                switch (mediaAssetType)
                {
                    case MediaTypes.Pictures:
                        dataTemplate = GetPicturePreviewTemplate(mediaAssetsControl);
                        break;

                    case MediaTypes.Videos:
                        dataTemplate = GetVideoPreviewTemplate(mediaAssetsControl);
                        break;

                    // Audio and music profile assets share the audio preview template.
                    case MediaTypes.Audios:
                    case MediaTypes.MusicProfile:
                        dataTemplate = GetAudioPreviewTemplate(mediaAssetsControl);
                        break;

                    // Any other media type leaves the template null.
                    default:
                        break;
                }

                return dataTemplate;
            }
            catch
            {
            }

            // Reached only when a step throws, for example when FindResource does not find the key
            // or is called on a null element.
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

        /// <summary>
        /// The caches are static, so clearing them affects every converter instance.
        /// </summary>
        public static void Dispose()
        {
            _picturePreviewTemplate = null;

            _videoPreviewTemplate = null;

            _audioPreviewTemplate = null;
        }
    }
    #endregion
}
