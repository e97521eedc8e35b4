/*
 * Sorts the assets of a static group into named sub-groups, taken from each asset model's
 * SubGroupName. Sub-groups are created on demand. The sub-group list is displayed sorted by Name,
 * and each sub-group's children by MediaNameCompare ascending. Existing children are grouped in
 * the constructor. Later adds, removes and resets of Children are mirrored into the sub-groups by
 * SubGroupCollectionChanged. Each asset view model sits both in Children and in one sub-group's
 * Children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Data;

using SelleVan.AssetsManager;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class CategoryGroupViewModel : StaticGroupViewModel
    {
        /// <summary>
        /// Holds one entry for each distinct SubGroupName met so far, in creation order. Display
        /// order comes from the sort set on its default view.
        /// </summary>
        protected ObservableCollection<SubGroupViewModel> _subGroups = new ObservableCollection<SubGroupViewModel>();
        public ObservableCollection<SubGroupViewModel> SubGroups
        {
            get { return _subGroups; }
        }

        public override bool IsUpgradable
        {
            get { return true; }
        }

        /// <summary>
        /// Existing children are sorted into sub-groups before the handler is attached, so nothing
        /// is added twice. HasChildren is set here from the number of sub-groups.
        /// </summary>
        public CategoryGroupViewModel(StaticGroup group, TreeViewItemViewModel parent)
            :base(group, parent)
        {
            foreach (TreeViewItemViewModel child in Children)
            {
                AssetViewModel assetVM = child as AssetViewModel;
                if (assetVM != null && assetVM.Model != null)
                {
                    SubGroupViewModel subVM = FindSubGroupByName(assetVM.Model.SubGroupName, true);
                    if (subVM != null)
                        subVM.Children.Add(assetVM);
                }
            }

            this.Children.CollectionChanged += new NotifyCollectionChangedEventHandler(SubGroupCollectionChanged);
            HasChildren = (SubGroups.Count > 0);
        }

        /// <summary>
        /// Linear search by exact string equality, so names differing only in case form separate
        /// sub-groups, and null names match each other. It returns null when no name matches and
        /// isCreate is false.
        /// </summary>
        protected SubGroupViewModel FindSubGroupByName(String name, Boolean isCreate)
        {
            SubGroupViewModel subVm = null;
            foreach (SubGroupViewModel vm in SubGroups)
            {
                if (vm.Name == name)
                {
                    subVm = vm;
                    break;
                }
            }

            if (subVm == null)
            {
                if (isCreate)
                {
                    subVm = new SubGroupViewModel(this);
                    subVm.Name = name;
                    // Each new sub-group sorts its own children by media name, ascending.
                    ListCollectionView view = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(subVm.Children);
                    if (view != null)
                    {
                        MediaNameCompare customSort = new MediaNameCompare();
                        customSort.Direction = ListSortDirection.Ascending;
                        view.CustomSort = customSort;
                    }

                    SubGroups.Add(subVm);
                    view = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(SubGroups);
                    // The Name sort is added to the shared SubGroups view only when the view has
                    // none, so in effect it is set once, on the first sub-group created.
                    if (view != null && view.SortDescriptions.Count == 0)
                    {
                        view.SortDescriptions.Clear();
                        view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    }
                }
            }

            return subVm;
        }

        /// <summary>
        /// Only the first item of NewItems or OldItems is handled, so this relies on single-item
        /// changes. An asset is looked up by its current SubGroupName, so that name must still
        /// match the one it was filed under.
        /// </summary>
        protected void SubGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count > 0)
                    {
                        AssetViewModel group = e.NewItems[0] as AssetViewModel;
                        if (group != null && group.Model!= null)
                        {
                            SubGroupViewModel subVm = FindSubGroupByName(group.Model.SubGroupName, true);
                            
                            if (subVm != null)
                                subVm.Children.Add(group);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems.Count > 0)
                    {
                        AssetViewModel group = e.OldItems[0] as AssetViewModel;
                        if (group != null && group.Model != null)
                        {
                            SubGroupViewModel subVm = FindSubGroupByName(group.Model.SubGroupName, true);
                            if (subVm != null && subVm.Children.Contains(group))
                                subVm.Children.Remove(group);
                        }
                    }
                    break;

                // Sub-groups are emptied and dropped but not disposed here.
                case NotifyCollectionChangedAction.Reset:
                    foreach (SubGroupViewModel subVm in SubGroups)
                    {
                        subVm.Children.Clear();
                    }
                    SubGroups.Clear();
                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException("GroupViewModel DOES NOT support Move and Replace operation.");
                default:
                    break;
            }
        }

        /// <summary>
        /// The handler is detached first so that clearing during teardown is not mirrored back.
        /// Sub-groups are disposed and dropped before the base disposes the group.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            this.Children.CollectionChanged -= new NotifyCollectionChangedEventHandler(SubGroupCollectionChanged);
            foreach (SubGroupViewModel sub in SubGroups)
            {
                if (sub != null)
                {
                    sub.Dispose();
                }
            }
            SubGroups.Clear();
            base.Dispose(disposing);
        }
    }
}
