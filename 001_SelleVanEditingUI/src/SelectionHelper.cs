/*
 * Tracks which `ISelectable` items are selected and writes `SelectionType` values along each
 * item's parent chain and onto related and child items. `SetSelector` replaces the selection,
 * `AddSelector` extends it only among items sharing one parent, `RemoveSelector` drops items, and
 * `ClearAll` empties it. Deselection walks upward from an item and selection walks downward to it,
 * each stopping at the nearest ancestor shared with the other selection. Every change ends in
 * `UpdateCommands`, which refreshes the timeline edit commands and layering flags on source items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelleVan.EditingUI
{
    public class SelectionHelper
    {
        #region SelectedItems

        List<ISelectable> _selecteds = new List<ISelectable>();
        private List<ISelectable> SelectedItems
        {
            get { return _selecteds; }
        }
        #endregion
        #region SetSelector

        public void SetSelector(ISelectable selector)
        {
            //if only one item is selected, and the new one is the same
            if (SelectedItems.Count == 1
                && SelectedItems[0] == selector)
            {
                return;
            }
            // Only the value from the last selected item survives the loop and bounds the new
            // selection. Example: A and B both under P gives P, so A alone is unset, then P and B
            // are set.
            ISelectable sameParent = null;
            foreach (ISelectable item in SelectedItems)
            {
                //get the first same parent between pre-selected item and the new one
                sameParent = GetSameParent(item, selector);

                //unselect selected item
                UnSetToParent(item, sameParent);
            }
            //clear all selected items
            if (SelectedItems.Count > 0)
            {
                SelectedItems.Clear();
            }

            if (selector != null)
            {
                //select new item
                SetToParent(selector, sameParent);

                //add to list to remember this selection
                SelectedItems.Add(selector);
            }

            UpdateCommands();
        }

        /// <summary>
        /// The first item replaces the current selection and the others are added; an added item
        /// under a different parent replaces the selection again.
        /// </summary>
        public void SetSelectors(IEnumerable<ISelectable> selectors)
        {
            if (selectors == null || selectors.Count() <= 0)
                return;
            bool first = true;
            foreach (var item in selectors)
            {
                if (first)
                {
                    SetSelector(item);
                    first = false;
                }
                else
                {
                    AddSelector(item);
                }
            }
            UpdateCommands();

        }

        /// <summary>
        /// When any selected item has a different parent, the call falls back to `SetSelector` and
        /// the selection is replaced instead of extended.
        /// </summary>
        public void AddSelector(ISelectable selector)
        {
            foreach (ISelectable item in SelectedItems)
            {
             
                if (item.SelectableParent != selector.SelectableParent)
                {
                    this.SetSelector(selector);
                    return;
                }

            }
            // With items already selected, only the shared parent and the new item are updated; on
            // an empty list the whole ancestor chain is set.
            SetToParent(selector, SelectedItems.Count > 0 ? selector.SelectableParent : null);
            SelectedItems.Add(selector);

            UpdateCommands();
        }
        /// <summary>
        /// No extra command refresh is needed because each `AddSelector` call already does one.
        /// </summary>
        public void AddSelectors(IEnumerable<ISelectable> selectors)
        {
            foreach (var item in selectors)
            {
                AddSelector(item);
            }
            
        }

        public void RemoveSelector(ISelectable selector)
        {

            // Loops over a copy so items can be removed from the live list without breaking the
            // enumeration.
            foreach (ISelectable item in SelectedItems.ToList())
            {
                // Stops at the first item under a different parent; removals made before it stand
                // and commands are not refreshed.
                if (item.SelectableParent != selector.SelectableParent)
                {
                    //selector and selected item are in different parents
                    return;
                }
                // Removing a related item drops the selected item that lists it, and the state is
                // cleared on that selected item.
                if ((item == selector) || (item.SelectableRelateds != null && item.SelectableRelateds.Contains(selector)))
                {
                    UnSetToParent(item, item.SelectableParent);
                    SelectedItems.Remove(item);
                
                }
            }
           

            UpdateCommands();
        }

        /// <summary>
        /// A null stop makes every selected item's chain be unset up to the root.
        /// </summary>
        public void ClearAll()
        {
            foreach (ISelectable item in SelectedItems)
            {
                UnSetToParent(item, null);
            }
            SelectedItems.Clear();

            UpdateCommands();
        }

        /// <summary>
        /// Returns each selected item followed by its related items, skipping duplicates and
        /// keeping first-seen order.
        /// </summary>
        public List<ISelectable> GetAllItems()
        {
            List<ISelectable> allItems = new List<ISelectable>();
            foreach (ISelectable item in SelectedItems)
            {
                if (!allItems.Contains(item))
                {
                    allItems.Add(item);
                }
                if (item.SelectableRelateds != null)
                {
                    foreach (ISelectable related in item.SelectableRelateds)
                    {
                        if (!allItems.Contains(related))
                        {
                            allItems.Add(related);
                        }
                    }
                }
            }
            return allItems;
        }
        #endregion
        #region Private Methods

        // get the first same parent of item1 and item2
        private ISelectable GetSameParent(ISelectable selector1, ISelectable selector2)
        {
            for (ISelectable parent1 = selector1; parent1 != null; parent1 = parent1.SelectableParent)
            {
                for (ISelectable parent2 = selector2; parent2 != null; parent2 = parent2.SelectableParent)
                {
                    if (parent1 == parent2)
                        return parent1;
                }
            }
             return null;
            
        }

        //Release Effect from commonParent to the selected

        private void UnSetToParent(ISelectable selected, ISelectable parent)
        {
            #region un-select from near(vertical) to distant

            // The stop item is excluded, so the shared ancestor keeps the state the new selection
            // relies on.
            for (ISelectable container = selected; container != parent; container = container.SelectableParent)
            {
                if (container == null)
                    break;
                UnSetInternal(container);
            }
            #endregion
        }

        private void UnSetInternal(ISelectable selected)
        {
            // Resets the item to the state it has when its parent is selected, then applies the
            // same state to related items, and also to children when this item's child state
            // differs from its own state.
            if (selected.SelectionType != selected.TypeAsParentSelected)
            {
                selected.SelectionType = selected.TypeAsParentSelected;
                ClearSetList(selected.SelectableRelateds, selected.SelectionType);

                if (selected.TypeAsChildSelected != selected.TypeAsThisSelected)
                {
                    ClearSetList(selected.SelectableChildren, selected.SelectionType);
                }
            }
        }
        //Set Effect to from near to distant
        private void SetToParent(ISelectable selected, ISelectable parent)
        {
            // use a list to get the correct order
            List<ISelectable> containersList = new List<ISelectable>();
            for (ISelectable container = selected; container != null; container = container.SelectableParent)
            {
                containersList.Add(container);
                if (container == parent)
                    break;
            }
            //reverse the order
            containersList.Reverse();
            foreach (ISelectable container in containersList)
            {
                SetInternal(container, selected);
            }

        }

        private void SetInternal(ISelectable selected, ISelectable focused)
        {
            // Only the focused item gets TypeAsThisSelected; every ancestor on the path gets
            // TypeAsChildSelected.
            SelectionType newType = (selected == focused) ? selected.TypeAsThisSelected : selected.TypeAsChildSelected;
            if (selected.SelectionType != newType)
            {
                selected.SelectionType = newType;
                ClearSetList(selected.SelectableRelateds, newType);


                if (selected.TypeAsChildSelected != selected.TypeAsThisSelected)
                {
                    ClearSetList(selected.SelectableChildren, selected.TypeAsChildSelected);
                }
            }
            // When an item looks the same selected as under a selected parent, its state is pushed
            // onto the parent and its related items; this reads `SelectableParent` directly, so
            // items reaching here need a parent.
            if ((selected.TypeAsParentSelected == selected.TypeAsThisSelected) && (selected.SelectableParent.SelectionType != selected.SelectionType))
            {
                selected.SelectableParent.SelectionType = selected.SelectionType;
                ClearSetList(selected.SelectableParent.SelectableRelateds, selected.SelectionType);

            }
        }

        private void ClearSetList(IEnumerable<ISelectable> list, SelectionType type)
        {
            // A null or empty list leaves nothing to update.
            if (list == null || list.Count() <= 0)
                return;
            foreach (ISelectable s in list)
            {
                if (s.SelectionType != type)
                {
                    s.SelectionType = type;
                }
            }

          
        }
        #endregion

        void UpdateCommands()
        {
            TimelineCommands.CutItemsCommand.RaiseCanExecuteChanged();
            TimelineCommands.CopyItemsCommand.RaiseCanExecuteChanged();
            TimelineCommands.PasteItemsCommand.RaiseCanExecuteChanged();
            TimelineCommands.DeleteItemsCommand.RaiseCanExecuteChanged();
            // A single selected source clip is raised to ZIndex 10 and marked as not a clip
            // effect.
            if (this.SelectedItems.Count == 1 && this.SelectedItems[0] is SourceItemViewModel)
            {
                SourceItemViewModel source = this.SelectedItems[0] as SourceItemViewModel;
                source.ZIndex = 10;
                source.IsClipEffect = false;
            }
            // Applies only when the first selected item is a source clip; each source clip is then
            // lowered to ZIndex 0 and marked as a clip effect, and other item types are skipped.
            if (this.SelectedItems.Count >= 2 && this.SelectedItems[0] is SourceItemViewModel)
            {
                foreach (ISelectable item in this.SelectedItems)
                {
                    SourceItemViewModel source = item as SourceItemViewModel;
                    if (source != null)
                    {
                        source.IsClipEffect = true;
                        source.ZIndex = 0;
                    }
                }
            }
        }
    }
}
