/*
 * Base view model for tree items. It keeps a weak link to its parent and an observable list of
 * children, and exposes expansion, selection and z-order values that notify only when they change.
 * Lookups climb the tree through Parent recursively: GetRootElement to the top, FindParent to the
 * nearest ancestor of a type, FindLastParent to the farthest of an unbroken run of such ancestors.
 * Dispose drops the parent link.
 */
using System;
using System.Collections.ObjectModel;

namespace SelleVan.Common
{
    /// <summary> 
    /// Base class for all ViewModel classes displayed by TreeViewItems.   
    /// This acts as an adapter between a raw data object and a TreeViewItem. 
    /// </summary> 
    public abstract class TreeViewItemViewModel : ViewModeBase
    {
        private readonly ObservableCollection<TreeViewItemViewModel> _children;
        /// <summary>
        /// Held weakly, so a child does not keep its ancestors alive; once the target is collected
        /// Parent returns null, and every upward walk stops there.
        /// </summary>
        private WeakReference  _parent;
        private bool _isExpanded;
        private bool _isSelected;
        private int _zIndex;

        public TreeViewItemViewModel(TreeViewItemViewModel parent)
        {
            _children = new ObservableCollection<TreeViewItemViewModel>();
            Parent = parent;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {   
                Parent = null;
            }
            base.Dispose(disposing);
        }

        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get { return _children; }
        }

        public TreeViewItemViewModel Parent
        {
            get
            {
                return _parent != null && _parent.IsAlive ? _parent.Target as TreeViewItemViewModel : null;
            }
            private set
            {
                if (value == null)
                {
                    _parent = null;
                }
                else
                {
                    _parent = new WeakReference(value);
                }
            }
        }

        public virtual bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public virtual bool IsItemSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsItemSelected");
                }
            }
        }

        public virtual int ZIndex
        {
            get
            {
                return _zIndex;
            }
            set
            {
                if (_zIndex != value)
                {
                    _zIndex = value;
                    OnPropertyChanged("ZIndex");
                }
            }
        }

        /// <summary>
        /// Returns this when there is no live parent, so the result is never null.
        /// </summary>
        public TreeViewItemViewModel GetRootElement()
        {
            TreeViewItemViewModel element = Parent;
            if (element == null)
              return this;

            return element.GetRootElement();
        }

        /// <summary>
        /// The search starts at the parent, never at this item, and returns null if no ancestor is
        /// a T.
        /// </summary>
        public T FindParent<T>() where T : TreeViewItemViewModel
        {
            TreeViewItemViewModel parent = Parent;
            if (parent == null)
                return null;
            if (parent is T)
                return parent as T;

            return parent.FindParent<T>();
        }

        /// <summary>
        /// Climbs while each ancestor is a T, keeping the latest in array[0], and stops at the
        /// first non-T ancestor or at the top. Example: for C under B under A, where A and B are T,
        /// the result is A; if C's parent is not a T, the result is null. A passed array's first
        /// element is the starting value and gets overwritten.
        /// </summary>
        public T FindLastParent<T>(params T[] array) where T : TreeViewItemViewModel
        {
            TreeViewItemViewModel parent = Parent;
            if (array.Length == 0)
                array = new T[1];

            if (parent == null)
                return array[0];

            if(parent is T)
            {
                array[0] = parent as T;
            }
            else if(array.Length>0)
            {
                return array[0];
            }

            return parent.FindLastParent<T>(array);
        }
    }
}
