// Stand-in for the asset manager's CategoryManager: the effect, title, transition and template categories, one per kind; without the content packages there are no groups in them.

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleVan.AssetsManager
{
    public class CategoryManager : INotifyPropertyChanged
    {
        private static readonly CategoryManager _instance = new CategoryManager();
        private readonly Dictionary<CategoryType, Category> _categories = new Dictionary<CategoryType, Category>();
        private bool _isInitialized;

        public static CategoryManager Instance
        {
            get { return _instance; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler InitializeCompleted;

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        /// <summary>
        /// The category of the kind; made empty the first time it is asked for.
        /// </summary>
        public Category GetCategory(CategoryType type)
        {
            Category category;
            if (!_categories.TryGetValue(type, out category))
            {
                category = new Category(type.ToString(), type);
                _categories.Add(type, category);
            }
            return category;
        }

        /// <summary>
        /// Marks the categories ready and tells the listeners.
        /// </summary>
        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs("IsInitialized"));
            }
            EventHandler completed = InitializeCompleted;
            if (completed != null)
            {
                completed(this, EventArgs.Empty);
            }
        }
    }
}
