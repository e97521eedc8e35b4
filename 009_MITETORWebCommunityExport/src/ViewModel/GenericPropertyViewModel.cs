/*
 * Collects the upload properties a user picks for one community (keywords, a category index, a
 * language index and a privacy flag) and turns them into a map keyed by UploadProperty. Categories
 * are fetched once, on a thread-pool thread, the first time the Categories getter runs. The
 * visibility getters are derived from that fetch and re-announced when the fetched map is stored.
 * Languages are read from the provider on every access, after SetCommunity is called with this
 * view model's community id. PropertiesDictionary is rebuilt on each read, and
 * AreAllRequiredPropertiesSet checks each entry of RequiredProperties against that fresh map.
 */
using MITETOR.Utils.Client.Abstract;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class GenericPropertyViewModel : ViewModelBase, IPropertyViewModel
    {
        private string _keywords;
        private int _categoryIndex;
        private int _languageIndex;
        /// <summary>
        /// Null until Categories is first read. It then holds an empty placeholder, which the
        /// worker thread later replaces with the provider's map.
        /// </summary>
        IDictionary<string, string> _cachedCategories;
        /// <summary>
        /// Starts true. The Categories setter then sets it to whether the fetched map has any
        /// entries.
        /// </summary>
        private bool _categoriesEnabled;
        /// <summary>
        /// Set on the worker thread as soon as the category fetch begins, before any data has
        /// arrived.
        /// </summary>
        private bool _categoriesVisible;

        /// <summary>
        /// Passed to SetCommunity before each provider read, so categories and languages are
        /// requested for this id.
        /// </summary>
        private string CommunityId { get; set; }
        private IWebCommunityInfoProvider WebCommunityInfoProvider { get; set; }

		public GenericPropertyViewModel (string communityId, IWebCommunityInfoProvider webCommunityInfoProvider)
		{
            CommunityId = communityId;
            WebCommunityInfoProvider = webCommunityInfoProvider;
            // Starts empty, so AreAllRequiredPropertiesSet returns true until a caller assigns a
            // non-empty list.
            RequiredProperties = new List<UploadProperty>();
            _categoriesEnabled = true;
        }

        #region IPropertyViewModel

        public IList<UploadProperty> RequiredProperties { get; set; }

        #region Properties

        public Visibility AreCategoriesVisible
        {
            get
            {
                // Visible once the background fetch has started or a non-empty map is cached. For
                // example, before Categories is ever read both tests are false and the result is
                // Hidden.
                if (_categoriesVisible || (_cachedCategories != null && _cachedCategories.Count > 0))
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        public Visibility IsProgressIndicatorVisible
        {
            get
            {
                // The exact inverse of AreCategoriesVisible, so either the category list or the
                // progress indicator is visible, never both.
                if (AreCategoriesVisible == Visibility.Hidden)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        public bool AreCategoriesEnabled
        {
            get
            {
                return _categoriesEnabled;
            }
            set
            {
                if (_categoriesEnabled != value)
                {
                    _categoriesEnabled = value;
                    OnPropertyChanged(nameof(AreCategoriesEnabled));
                }
            }
        }

        public IDictionary<string, string> Categories
        {
            get
            {
                // On the first read only, the empty placeholder is stored before the work is
                // queued, so later reads return it instead of starting another fetch.
                if (_cachedCategories == null)
                {
                    _cachedCategories = new Dictionary<string, string>();
                    
                    ThreadPool.QueueUserWorkItem(x =>
                    {
                        _categoriesVisible = true;
                        WebCommunityInfoProvider.SetCommunity(CommunityId);
                        // Runs on a thread-pool thread, and assigning through the private setter
                        // raises the change notifications from that thread.
                        Categories = WebCommunityInfoProvider.SupportedCategories;
                    });
                }
                return _cachedCategories;
            }
            private set
            {
                _cachedCategories = value;
                // An empty fetched map disables the category control: 0 entries gives false, and 1
                // or more gives true.
                AreCategoriesEnabled = _cachedCategories.Count > 0;
                // The visibility getters depend on the new map, so their notifications are raised
                // along with this one.
                OnPropertyChanged(nameof(Categories));
                OnPropertyChanged(nameof(AreCategoriesVisible));
                OnPropertyChanged(nameof(IsProgressIndicatorVisible));
            }
        }

        public IDictionary<string, string> Languages
        {
            get
            {
                // Not cached: each read calls the provider again, and each PropertiesDictionary
                // build reads it twice.
                WebCommunityInfoProvider.SetCommunity(CommunityId);
                return WebCommunityInfoProvider.SupportedLanguages;
            }
        }

        public bool Privacy { get; set; }

        public string Keywords {
            get { 
                return _keywords;
            }
            set { 
                if (_keywords == value)
                    return;
                _keywords = value;
                OnPropertyChanged(nameof(Keywords));
            }
        }

        public int CategoryIndex {
            get { 
                return _categoryIndex;
            }
            set { 
                if (_categoryIndex == value)
                    return;
                _categoryIndex = value;
                OnPropertyChanged(nameof(CategoryIndex));
            }
        }

        public int LanguageIndex {
            get { 
                return _languageIndex;
            }
            set { 
                if (_languageIndex == value) 
                    return;
                _languageIndex = value;
                OnPropertyChanged(nameof(LanguageIndex));
            }
        }

        #endregion

        public IDictionary<UploadProperty, string> PropertiesDictionary
        {
            get
            {
                // Built fresh on every read from the current field values.
                var dictionary = new Dictionary<UploadProperty, string>();

                if (!string.IsNullOrEmpty(Keywords))
                {
                    dictionary[UploadProperty.Keywords] = Keywords;
                }
                // Tests the field rather than Categories so that building this map never starts
                // the category fetch. CategoryIndex is a position in key enumeration order: with
                // three keys, index 2 picks the third key and index 3 adds no Category entry.
                if (_cachedCategories != null && Categories.Keys.ToList().Count > CategoryIndex)
                {
                    dictionary[UploadProperty.Category] = Categories.Keys.ToList()[CategoryIndex];
                }
                // LanguageIndex is likewise a position in the language keys' enumeration order,
                // and an index past the end leaves Language out.
                if (Languages.Keys.ToList().Count > LanguageIndex)
                {
                    dictionary[UploadProperty.Language] = Languages.Keys.ToList()[LanguageIndex];
                }
                // When Privacy is false the Privacy key is left out, so a required Privacy counts
                // as unset unless it is chosen.
                if (Privacy)
                {
                    dictionary[UploadProperty.Privacy] = "1";
                }
                // The choice is also given as a setting, which YouTube requires before upload.
                dictionary[UploadProperty.PrivacySetting] = Privacy ? "private" : "public";
                return dictionary;
            }
        }

        public bool AreAllRequiredPropertiesSet
        {
            get
            {
                if (RequiredProperties.Count == 0) return true;
                // Each IsPropertySet call rebuilds PropertiesDictionary, so the provider is asked
                // for languages again for every required property.
                foreach (var property in RequiredProperties) {
                    if (!IsPropertySet(property)) return false;
                }
                return true;
            }
        }

        #endregion

        private bool IsPropertySet(UploadProperty property)
        {
            var properties = PropertiesDictionary;
            // A key left out of the map counts as unset, for example Category when CategoryIndex
            // is past the end.
            if (!properties.ContainsKey(property)) return false;
            if (string.IsNullOrEmpty(properties[property])) return false;
            // A value must be at least two characters. The privacy value "1" is the exception
            // and counts as set.
            return property == UploadProperty.Privacy || properties[property].Length > 1;
        }
    }
}
