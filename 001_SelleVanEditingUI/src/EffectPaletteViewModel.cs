/*
 * Builds an effects palette from the CategoryManager singleton. When the view loads, it creates
 * one root tree node for each category the manager returns (video effect, audio effect, text,
 * transition, graphics, background) and exposes each node both as its own property and in
 * AllCategories. If the manager is not yet initialized, the build waits for its
 * InitializeCompleted event and is moved to the UI thread when needed. Later changes to the
 * manager's Mode refresh only the video and audio effect nodes in place. Sort direction, view mode
 * and the property-panel state of an EditEffect host are dependency properties, and unloading
 * disposes and clears the nodes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;
using System.ComponentModel;
using System.Windows.Input;
using SelleVan.AssetsManager;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{   
    public class EffectPaletteViewModel : ViewModeBase
    {
        #region Property

        /// <summary>
        /// Each category field stays null until GetEffectCategories finds that category. The
        /// getters raise no notification, so the build methods call OnPropertyChanged after
        /// assigning a field.
        /// </summary>
        private CategoryViewModel _videoEffectCategory = null;
        public CategoryViewModel VideoEffectCategory
        {
            get { return _videoEffectCategory; }
        }

        private CategoryViewModel _audioEffectCategory = null;
        public CategoryViewModel AudioEffectCategory
        {
            get { return _audioEffectCategory; }
        }

        private CategoryViewModel _textCategory = null;
        public CategoryViewModel TextCategory
        {
            get { return _textCategory; }
        }

        private CategoryViewModel _transitionCategory = null;
        public CategoryViewModel TransitionCategory        {
            get { return _transitionCategory; }
        }

        private CategoryViewModel _graphicsCategory = null;
        public CategoryViewModel GraphicsCategory
        {
            get { return _graphicsCategory; }
        }

        private CategoryViewModel _backgroundCategory = null;
        public CategoryViewModel BackgroundCategory
        {
            get { return _backgroundCategory; }
        }

        /// <summary>
        /// Holds the same node objects as the individual category fields. It is created once in the
        /// constructor and only cleared afterwards, never replaced, so bindings to AllCategories
        /// stay attached across loads.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel> _allCategories;

        private EffectsDragBeginHandler _effectsDragHandler = null;
        public EffectsDragBeginHandler EffectsDragDrop
        {
            get { return _effectsDragHandler; }
            // A new handler is made on every load, so the setter raises a notification that lets
            // the view pick it up.
            private set
            {
                _effectsDragHandler = value;
                OnPropertyChanged("EffectsDragDrop");
            }
        }

        /// <summary>
        /// Defaults to true. The change callback only reaches the view once OnLoaded has stored an
        /// EditEffect host in _effectCtrl.
        /// </summary>
        public static readonly DependencyProperty IsPropertyExpandedProperty = DependencyProperty.Register("IsPropertyExpanded", typeof(bool),
            typeof(EffectPaletteViewModel), new UIPropertyMetadata(true, OnIsPropertyExpandedChanged));

        public bool IsPropertyExpanded
        {
            get { return (bool)GetValue(IsPropertyExpandedProperty); }
            set { SetValue(IsPropertyExpandedProperty, value); }
        }

        /// <summary>
        /// Returns without effect when the host is missing or is not an EditEffect. WPF calls this
        /// only on a real value change, so if the configured value equals the current one (default
        /// true), ShowProperty is not called from here.
        /// </summary>
        private static void OnIsPropertyExpandedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EffectPaletteViewModel viewModel = sender as EffectPaletteViewModel;
            if (null != viewModel)
            {
                var effectCtrl = viewModel._effectCtrl;
                if (effectCtrl is EditEffect == false) return;
                EditEffect editffect = effectCtrl as EditEffect;
                if (viewModel.IsPropertyExpanded)
                {
                    editffect.ShowProperty();
                }
                else
                {
                    editffect.HideProperty();
                }
            }
        }

        /// <summary>
        /// Has no change callback; the new direction reaches the view only through bindings.
        /// </summary>
        public static readonly DependencyProperty CurSortDirectionProperty = DependencyProperty.Register("CurSortDirection", typeof(ListSortDirection),
            typeof(EffectPaletteViewModel), new UIPropertyMetadata(ListSortDirection.Ascending));
        public ListSortDirection CurSortDirection
        {
            get { return (ListSortDirection)GetValue(CurSortDirectionProperty); }
            set { SetValue(CurSortDirectionProperty, value); }
        }

        [System.ComponentModel.DefaultValue(true)]
        public bool IsShowAll { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel> AllCategories
        {
            get { return _allCategories; }
        }

        /// <summary>
        /// The constructor overwrites the ThumbnailMode default from configuration, which fires
        /// OnViewModeChanged and writes that same value back.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register("ViewMode", typeof(AssetsViewMode),
            typeof(EffectPaletteViewModel), new UIPropertyMetadata(AssetsViewMode.ThumbnailMode, OnViewModeChanged));

        public AssetsViewMode ViewMode
        {
            get { return (AssetsViewMode)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }
        private static void OnViewModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Converts between two enum types by their underlying numeric value, so their members
            // must keep matching numbers.
            EditingSolution.Configuration.Assets.EffectViewMode = (ViewMode)(AssetsViewMode)e.NewValue;
        }
        #endregion Property

        #region Command

        /// <summary>
        /// Each read creates a new DelegateCommand instance rather than returning a cached one.
        /// </summary>
        public ICommand LoadedCommand { get { return new DelegateCommand<object>(OnLoaded); } }

        public ICommand UnLoadedCommand { get { return new DelegateCommand<object>(OnUnLoaded); } }

        public ICommand IExpandPropertyCommand { get { return new DelegateCommand<object>(ExpandProperty); } }

        public ICommand IHidePropertyCommand { get { return new DelegateCommand<object>(HideProperty); } }
        
        public ICommand ISortByNameCommand { get { return new DelegateCommand<object>(SortByName); } }
        

        #endregion Command

        #region Method

        FrameworkElement _effectCtrl = null;

        public EffectPaletteViewModel()
        {
            _allCategories = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();

            this.ViewMode = (AssetsViewMode)EditingSolution.Configuration.Assets.EffectViewMode;
        }

        /// <summary>
        /// The sender is the view element. _effectCtrl is assigned first so that setting
        /// IsPropertyExpanded can already reach the EditEffect host.
        /// </summary>
        void OnLoaded(object sender)
        {
            _effectCtrl = sender as FrameworkElement;

            if (_effectCtrl is EditEffect)
            {
                IsPropertyExpanded = EditingSolution.Configuration.Assets.IsPropertyShowed;
            }

            EffectsDragDrop = new EffectsDragBeginHandler();

            if (CategoryManager.Instance.IsInitialized == true)
            {
                GetEffectCategories();
            }
            else
            {
                // Instance_InitializeCompleted removes itself after one call, so the build runs
                // once per wait.
                CategoryManager.Instance.InitializeCompleted += Instance_InitializeCompleted;
            }

            // Removing before adding keeps a single subscription when the view is loaded more than
            // once; removing a handler that is not subscribed does nothing.
            CategoryManager.Instance.PropertyChanged -= CategoryManagerInstance_PropertyChanged;
            CategoryManager.Instance.PropertyChanged += CategoryManagerInstance_PropertyChanged;
        }

        /// <summary>
        /// Disposes every node and nulls each slot before clearing the list. The category fields
        /// keep their references, and the Mode subscription stays until Dispose, until the next
        /// GetEffectCategories replaces them.
        /// </summary>
        void OnUnLoaded(object sender)
        {
            for (int i = 0; i < _allCategories.Count; ++i)
            {
                _allCategories[i].Dispose();
                _allCategories[i] = null;
            }
            _allCategories.Clear();

            _effectCtrl = null;
        }

        void ExpandProperty(object param)
        {
            IsPropertyExpanded = true;
        }

        void HideProperty(object param)
        {
            IsPropertyExpanded = false;
        }

        void SortByName(object param)
        {
            // Flips Ascending to Descending; any other value becomes Ascending.
            this.CurSortDirection = CurSortDirection == System.ComponentModel.ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            
        }
        void CategoryManagerInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The comparison is ordinal and case-sensitive, so only the exact name "Mode" triggers
            // a refresh.
            if(string.Equals(e.PropertyName, "Mode"))
            {
                ResetVAEffectCategories();
            }
        }

        /// <summary>
        /// Calls ResetCategory on the existing nodes instead of recreating them, so AllCategories
        /// keeps its members and order. A node that has not been built yet is skipped.
        /// </summary>
        private void ResetVAEffectCategories()
        {
            var root = CategoryManager.Instance.GetCategory(CategoryType.VideoEffect);
            if(null != root && null != _videoEffectCategory)
            {
                _videoEffectCategory.ResetCategory(root);
            }
            root = CategoryManager.Instance.GetCategory(CategoryType.AudioEffect);
            if (null != root && null != _audioEffectCategory)
            {
                _audioEffectCategory.ResetCategory(root);
            }
        }
        /// <summary>
        /// Adds nodes in a fixed order and skips any category the manager lacks. For example, with
        /// no audio category, AllCategories holds five nodes and text sits at index 1.
        /// </summary>
        private void GetEffectCategories()
        {
            _allCategories.Clear();
            
            GetVAEffectCategories();

           
            Category root = CategoryManager.Instance.GetCategory(CategoryType.Text);
            if (root != null)
            {
                // A null parent makes each category a root node of the tree.
                _textCategory = new EffectCategoryViewModel(root, null);
                this._allCategories.Add(_textCategory);
                OnPropertyChanged("TextCategory");
            }            

            root = CategoryManager.Instance.GetCategory(CategoryType.Transition);
            if (root != null)
            {
                _transitionCategory = new EffectCategoryViewModel(root, null);
                this._allCategories.Add(_transitionCategory);
                OnPropertyChanged("TransitionCategory");
            }

            root = CategoryManager.Instance.GetCategory(CategoryType.Graphics);
            if (root != null)
            {
                _graphicsCategory = new EffectCategoryViewModel(root, null);
                this._allCategories.Add(_graphicsCategory);
                OnPropertyChanged("GraphicsCategory");
            }
            
            root = CategoryManager.Instance.GetCategory(CategoryType.Background);
            if (root != null)
            {
                _backgroundCategory = new EffectCategoryViewModel(root, null);
                this._allCategories.Add(_backgroundCategory); 
                OnPropertyChanged("BackgroundCategory");
            }
        }

        private void GetVAEffectCategories()
        {
            Category root = CategoryManager.Instance.GetCategory(CategoryType.VideoEffect);
            if (root != null)
            {
                _videoEffectCategory = new EffectCategoryViewModel(root, null);
                this._allCategories.Add(_videoEffectCategory);
                // The video effect node starts selected and expanded, so the palette opens on
                // video effects.
                _videoEffectCategory.IsItemSelected = true;
                _videoEffectCategory.IsExpanded = true;
                OnPropertyChanged("VideoEffectCategory");

            }

            root = CategoryManager.Instance.GetCategory(CategoryType.AudioEffect);
            if (root != null)
            {
                _audioEffectCategory = new EffectCategoryViewModel(root, null);
                this._allCategories.Add(_audioEffectCategory);
                OnPropertyChanged("AudioEffectCategory");                
            }
        }

        void Instance_InitializeCompleted(object sender, EventArgs e)
        {
            // Unsubscribes first so the handler runs once. CheckAccess tells whether the event
            // arrived off the UI thread; in that case the build is queued on the dispatcher and
            // runs asynchronously.
            CategoryManager.Instance.InitializeCompleted -= Instance_InitializeCompleted;

            if (this.CheckAccess() == false)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(GetEffectCategories));
            }
            else
            {
                GetEffectCategories();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the Mode subscription that OnLoaded added and OnUnLoaded leaves in place.
            CategoryManager.Instance.PropertyChanged -= CategoryManagerInstance_PropertyChanged;

            base.Dispose(disposing);
        }
        #endregion Method
    }
}
