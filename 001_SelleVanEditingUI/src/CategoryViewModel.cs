/*
 * View model for a category that holds one StaticGroupViewModel child for each group in the model,
 * built by ViewModelCreater. Children are kept in step with the model's ReadOnlyGroups through a
 * collection-changed handler. ResetCategory tears the children down and rebuilds them for another
 * category. Each group's children are shown sorted by media name, except in the themed text,
 * themed display item and collage categories. Loaded and UnLoaded commands call virtual hooks that
 * are empty here.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;


using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Utilities.UndoRedo;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    public class CategoryViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Stays null until InitCategory or ResetCategory receives a non-null category.
        /// </summary>
        private Category _model;
        /// <summary>
        /// Set once InitCategory has built the children and subscribed. ResetCategory reads it to
        /// choose between a full rebuild and only storing the model.
        /// </summary>
        private bool _isInited;
        public CategoryViewModel(Category category, TreeViewItemViewModel parent) : base(parent)
        {
            InitCategory(category);
        }

        public String Name { get { return _model.Name; } }
        public CategoryType Type { get { return _model.Type; } }
        /// <summary>
        /// For example, in a portrait project a VideoTransition category returns false and every
        /// other type returns true. Outside portrait projects the result is always true.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (!TimelineSettingHelper.IsPortraitVideoProject)
                    return true;

                return Type == CategoryType.VideoTransition ? false : true;
            }
        }
        /// <summary>
        /// Only a MediaCategory carries an undo history. Other categories return null.
        /// </summary>
        public History UndoHistory
        {
            get 
            {
                if (_model is MediaCategory)
                {
                    return (_model as MediaCategory).UndoHistory;
                }
                return null;
            }
        }

        /// <summary>
        /// A new DelegateCommand is built on every read. Both commands call virtual hooks that
        /// subclasses can override.
        /// </summary>
        public ICommand Loaded
        {
            get { return new DelegateCommand<object>(this.Onloaded); }
        }

        public ICommand UnLoaded
        {
            get { return new DelegateCommand<object>(this.OnUnloaded); }
        }

        /// <summary>
        /// A null category returns at once, leaving the model, the children and _isInited
        /// unchanged.
        /// </summary>
        protected virtual void InitCategory(Category category)
        {
            if (category == null)
                return;

            _model = category;
            foreach (StaticGroup sg in _model.ReadOnlyGroups)
            {
                StaticGroupViewModel sgvm = ViewModelCreater.CreateGroupViewModel(sg, this);

                // These three category types keep their groups' children in source order rather
                // than sorting them by name.
                if (Type != CategoryType.ThemedMediaText && Type != CategoryType.ThemedDisplayItem && Type != CategoryType.MediaCollage)
                {
                    ListCollectionView view = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(sgvm.Children);
                    if (view != null)
                    {
                        MediaNameCompare customSort = new MediaNameCompare();
                        customSort.Direction = ListSortDirection.Ascending;
                        view.CustomSort = customSort;
                    }
                }

                if (sgvm != null)
                    base.Children.Add(sgvm);
            }

            _model.ReadOnlyGroups.CollectionChanged += new NotifyCollectionChangedEventHandler(CategoryViewModel_CollectionChanged);

            _isInited = true;
        }

        /// <summary>
        /// After initialisation, this unhooks the old model, disposes and clears every group child,
        /// and rebuilds everything from the new category. Before initialisation it only stores the
        /// category and builds no children. The foreach casts each child, so all must be
        /// StaticGroupViewModel.
        /// </summary>
        public void ResetCategory(Category category)
        {
            if (_isInited)
            {
                _model.ReadOnlyGroups.CollectionChanged -= new NotifyCollectionChangedEventHandler(CategoryViewModel_CollectionChanged);
                if (this.Children != null)
                {
                    foreach (StaticGroupViewModel sgvm in this.Children)
                    {
                        if (sgvm != null)
                        {
                            sgvm.Dispose();
                        }
                    }
                    this.Children.Clear();
                }
                InitCategory(category);
            }
            else
            {
                _model = category;
            }

        }

        protected virtual void Onloaded(object sender)
        {
        }
        protected virtual void OnUnloaded(object sender)
        {
        }


        /// <summary>
        /// Keeps Children index-aligned with ReadOnlyGroups. A group added at model index 1 is
        /// inserted at Children[1], and removal disposes the child at the old index before taking
        /// it out.
        /// </summary>
        private void CategoryViewModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count > 0)
                    {
                        StaticGroup asset = e.NewItems[0] as StaticGroup;
                        if (asset != null)
                        {
                            StaticGroupViewModel svm = ViewModelCreater.CreateGroupViewModel(asset, this);
                            Children.Insert(e.NewStartingIndex, svm);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems.Count > 0 && e.OldStartingIndex < Children.Count)
                    {
                        Children[e.OldStartingIndex].Dispose();
                        Children.RemoveAt(e.OldStartingIndex);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Walks backwards so that each RemoveAt leaves the indices still to be visited
                    // in place.
                    for (int i = Children.Count - 1; i >= 0; i--)
                    {
                        Children[i].Dispose();
                        Children.RemoveAt(i);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException("CategoryViewModel DOES NOT support Move and Replace operation.");
                default:
                    break;
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // _model stays null when the view model was built without a category.
                if (_model != null)
                    _model.ReadOnlyGroups.CollectionChanged -= new NotifyCollectionChangedEventHandler(CategoryViewModel_CollectionChanged);
                if (this.Children != null)
                {
                    // Uses the same teardown as ResetCategory: each group view model is disposed
                    // before the list is cleared.
                    foreach (StaticGroupViewModel sgvm in this.Children)
                    {
                        if (sgvm != null)
                        {
                            sgvm.Dispose();
                        }
                    }
                    this.Children.Clear();
                }
            }
            base.Dispose(disposing);
        }
    }
}
