/*
 * Virtualizes a grouped item list by estimating each group's height arithmetically and creating
 * GroupItem containers only for groups near the viewport. MeasureOverride calls MeasureAllItems,
 * which uses MeasureGroupPanels to find the visible group range and the total extent.
 * CreateVisualsForVisibleItems then realizes those groups and stores each one's viewport-relative
 * top in the VerticalGroupOffset attached property, which ArrangeOverride reads. Two learned
 * values carry over between passes: the header height, taken from realized groups, and the inner
 * panel indent, taken during arrange and followed by a fresh measure. Arrow keys map a flat item
 * index across groups to a target, which is then selected and scrolled into view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public sealed class VirtualizingGroupingPanel : VirtualizingAssetsControlPanel
    {
        /// <summary>
        /// Result of one layout estimate: the total extent height, the inclusive range of groups to
        /// realize, and the unscrolled top of the first of them.
        /// </summary>
        private struct MeasurementData
        {
            public double TotalHeight;
            public int FirstVisibleGroupIndex;
            public int LastVisibleGroupIndex;
            public double VisibleGroupOffset;
        }

        #region Public properties

        public static readonly DependencyProperty VerticalGroupOffsetProperty = DependencyProperty.RegisterAttached(
            "VerticalGroupOffset", typeof(double), typeof(VirtualizingGroupingPanel));


        /// <summary>
        /// A group's header height, computed as the GroupItem height minus its inner items panel
        /// height; it stays null until a group is realized, and until then measurement and
        /// BringIndexIntoView take their fallback paths.
        /// </summary>
        private double? headerPanelHeight;
        /// <summary>
        /// Horizontal space the group takes away from its inner items panel, learned once in
        /// ArrangeOverride and treated as 0 until then.
        /// </summary>
        private double? itemsPanelIndent;

        private double ItemsPanelIndent
        {
            get { return this.itemsPanelIndent ?? 0; }
        }

        #endregion

        #region Public methods

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded();
        }

        #endregion

        #region Private methods

        protected override Size MeasureOverride(Size availableSize)
        {
            Trace.Assert(this.ScrollOwner != null, "You must set ScrollViewer.CanContentScroll=\"True\" on the ItemsControl!");
            // An infinite or NaN height is replaced with the current rendered height, so the
            // visibility window in MeasureGroupPanels stays finite.
            if (availableSize.Height.IsInfinityOrNaN())
            {
                availableSize.Height = this.RenderSize.Height;
            }

            double extentHeight = 0;

            // Only a grouped view is measured; otherwise the panel reports zero size and a zero
            // extent height.
            if (this.ItemsOwner != null && this.ItemsOwner.Items.Groups != null)
            {
                Size itemSize = VirtualizingGroupingItemsPanel.GetItemSize(this);
                extentHeight = MeasureAllItems(this.ItemsOwner.Items, itemSize, availableSize);
            }
            else
            {
                availableSize = new Size(0, 0);
            }

            // Scroll info is invalidated only when the viewport or the extent actually changes, so
            // the owning ScrollViewer is not refreshed on every pass.
            if (availableSize.Width != this.ViewportWidth || availableSize.Height != this.ViewportHeight)
            {
                this.ViewportWidth = availableSize.Width;
                this.ViewportHeight = availableSize.Height;
                this.InvalidateScrollInfo();
            }

            this.ExtentWidth = availableSize.Width;
            if (extentHeight != this.ExtentHeight)
            {
                this.ExtentHeight = extentHeight;
                this.InvalidateScrollInfo();
            }

            // The current offset is applied again once the extent and viewport are updated, and
            // scroll bar visibility follows the new viewport height.
            this.SetVerticalOffset(this.VerticalOffset);
            this.SetScrollBarVisibility(availableSize.Height);

            return availableSize;
        }

        /// <summary>
        /// Alternates estimation and realization until the scroll offset no longer needs clamping;
        /// CreateVisualsForVisibleItems returns true on every path, so only
        /// UpdateVerticalScrollOffset can cause another pass.
        /// </summary>
        private double MeasureAllItems(ICollectionView items, Size itemSize, Size availableSize)
        {
            double totalHeight = 0;
            MeasurementData measurementData;
            int groupCount = items.Groups.Count;

            do
            {
                // While no header height is known, a single pass realizes only group 0 to learn it
                // and reports a total height of 0.
                if (this.headerPanelHeight == null)
                {
                    measurementData = new MeasurementData()
                    {
                        TotalHeight = 0,
                        FirstVisibleGroupIndex = 0,
                        LastVisibleGroupIndex = 0,
                        VisibleGroupOffset = 0
                    };
                }
                else
                {
                    measurementData = MeasureGroupPanels(items.Groups, groupCount, availableSize, itemSize);
                }

                totalHeight = measurementData.TotalHeight;
            }
            while (!CreateVisualsForVisibleItems(groupCount, availableSize, measurementData) || UpdateVerticalScrollOffset(availableSize, totalHeight));

            // A group can have thousands of items which are not needed after all, so clean them up
            CleanUpItems(measurementData.FirstVisibleGroupIndex, measurementData.LastVisibleGroupIndex);

            return totalHeight;
        }

        /// <summary>
        /// Checks if all of the items fit to the screen and if they do it sets the Vertical Offset value 
        /// to make sure the user dosen't scroll past the visible items
        /// </summary>
        /// <returns>true if the Vertical Offset value is reset and false if the items don't yet fit to the available space</returns>
        private bool UpdateVerticalScrollOffset(Size availableSize, double newExtentHeight)
        {
            // Example: an extent of 1000 and a viewport of 400 give a maximum offset of 600, so an
            // offset of 700 is pulled back to 600 and MeasureAllItems measures again; an extent no
            // taller than the viewport is never clamped here.
            double newOffset = newExtentHeight - availableSize.Height;

            // Check if all the items fit to the available size. If they do we set the vertical 
            // offset to maximum (since we get here only if the scrolling is past the last item in the list) 
            // and enforce recalculation
            if (newExtentHeight > availableSize.Height && this.VerticalOffset > newOffset)
            {
                this.SetVerticalOffset(newOffset);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Realizes each group from FirstVisibleGroupIndex to LastVisibleGroupIndex in order and
        /// stacks them by desired height; the struct argument is a copy, so the VisibleGroupOffset
        /// accumulated here leaves the caller's value unchanged.
        /// </summary>
        private bool CreateVisualsForVisibleItems(int groupCount, Size availableSize, MeasurementData measurementData)
        {
            // Check if any items even needed
            if (measurementData.FirstVisibleGroupIndex < 0 || measurementData.FirstVisibleGroupIndex >= groupCount)
            {
                // A first index of -1 means MeasureGroupPanels found no non-empty group in range.
                return true;
            }

            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            GeneratorPosition startPos = generator.GeneratorPositionFromIndex(measurementData.FirstVisibleGroupIndex);
            // An Offset of 0 means an already realized container sits at Index; otherwise the
            // position lies after the realized item at Index, so a new child belongs at Index + 1.
            int childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;

            // Because allowStartAtRealizedItem is true, groups that are already realized are
            // returned again, with newlyRealized false, instead of being skipped.
            using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
            {
                for (int groupIndex = measurementData.FirstVisibleGroupIndex; groupIndex <= measurementData.LastVisibleGroupIndex; groupIndex++, childIndex++)
                {
                    bool newlyRealized;
                    var group = (GroupItem)generator.GenerateNext(out newlyRealized);
                    if (group == null)
                    {
                        // The generator returned no container, so the range runs past the
                        // available items.
                        break;
                    }

                    if (newlyRealized)
                    {
                        // Figure out if new child should be inserted or should it be new one added at the end
                        this.InsertNewContainer(childIndex, group);

                        // Measure with the available width but an infinite height so the whole group gets its desired height
                        group.Measure(new Size(availableSize.Width, double.PositiveInfinity));
                    }
                    else if (group != children[childIndex])
                    {
                        // An already realized group is expected in the child slot the loop is
                        // tracking; a mismatch is only logged.
                        Trace.TraceError("Wrong child was generated in VirtualizingGroupingPanel!");
                    }

                    VirtualizingGroupingItemsPanel itemsGroupingPanel = VirtualizingGroupingItemsPanel.GetGroupingItemsPanel(group);
                    // The header height is recomputed for every processed group, e.g. a group 260
                    // high with an items panel 230 high gives 30; without an inner panel, the
                    // whole group height counts as header.
                    this.headerPanelHeight = group.DesiredSize.Height - (itemsGroupingPanel != null ? itemsGroupingPanel.DesiredSize.Height : 0);

                    if (itemsGroupingPanel != null)
                    {
                        itemsGroupingPanel.ViewportHeight = availableSize.Height;
                        // The group's unscrolled top minus the animated scroll offset, which is
                        // negative for a group that starts above the viewport.
                        itemsGroupingPanel.VerticalOffset = measurementData.VisibleGroupOffset - this.AnimatedVerticalOffset;
                        itemsGroupingPanel.HeaderPanelHeight = this.headerPanelHeight.Value;

                        // Do the measurement once again since now that ItemsGroupingPanel's viewport and offset values were set.
                        group.Measure(new Size(availableSize.Width, double.PositiveInfinity));
                    }

                    // Set the offset to the grouping item
                    SetVerticalGroupOffset(group, measurementData.VisibleGroupOffset - this.AnimatedVerticalOffset);
                    measurementData.VisibleGroupOffset += group.DesiredSize.Height;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks every group, summing the estimated heights, and records which groups overlap the
        /// viewport widened by two item heights above and below. Example: item height 100, offset
        /// 500 and viewport 400 give a window from 300 to 1100, so a group spanning 0 to 350 is
        /// included and one starting at 1100 is not.
        /// </summary>
        private MeasurementData MeasureGroupPanels(IList groups, int groupCount, Size availableSize, Size itemSize)
        {
            var measurementData = new MeasurementData()
            {
                TotalHeight = 0,
                FirstVisibleGroupIndex = -1,
                LastVisibleGroupIndex = 0,
                VisibleGroupOffset = 0
            };

            double totalOffset = 0;
            double actualOffset = this.AnimatedVerticalOffset;
            double maxOffset = this.AnimatedVerticalOffset + availableSize.Height;

            for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
            {
                var group = (CollectionViewGroup)groups[groupIndex];

                double height = this.headerPanelHeight.Value;
                // Empty groups add no height, not even a header, and can never be chosen as
                // visible.
                if (group.ItemCount != 0)
                {
                    // Get the actual known extent for certain amount of items with the data we have
                    Size extent = VirtualizingGroupingItemsPanel.CalculateExtent(availableSize.Width - this.ItemsPanelIndent, itemSize, group.ItemCount);
                    height += extent.Height;

                    if (totalOffset + height > (actualOffset - itemSize.Height * 2) && totalOffset < (maxOffset + itemSize.Height * 2))
                    {
                        // -1 marks that no visible group has been found yet, so only the first
                        // match sets the start index and its top.
                        if (measurementData.FirstVisibleGroupIndex == -1)
                        {
                            measurementData.FirstVisibleGroupIndex = groupIndex;
                            measurementData.VisibleGroupOffset = totalOffset;
                        }
                        measurementData.LastVisibleGroupIndex = groupIndex;
                    }

                    totalOffset += height;
                }
            }

            measurementData.TotalHeight = totalOffset;
            return measurementData;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size itemSize = this.ItemSize;

            int firstVisibleGroupIndex = -1;
            // Each child is placed across the full width at the offset stored during measure.
            foreach (UIElement child in this.InternalChildren)
            {
                double desiredHeight = child.DesiredSize.Height;
                double offset = GetVerticalGroupOffset(child);

                var itemGroupingPanel = VirtualizingGroupingItemsPanel.GetGroupingItemsPanel(child);

                CollectionViewGroup group = null;
                if (itemGroupingPanel != null)
                {
                    group = itemGroupingPanel.DataContext as CollectionViewGroup;
                }

                // A group with no items is arranged with zero height so it takes no space.
                if (group != null && group.ItemCount == 0)
                {
                    child.Arrange(new Rect(0, offset, finalSize.Width, 0));
                }
                else
                {
                    child.Arrange(new Rect(0, offset, finalSize.Width, desiredHeight));
                }

                // The first arranged group whose bottom lies more than one item height below the
                // viewport top becomes FirstVisibleGroupIndex; the value is -1 when no group
                // qualifies.
                if (firstVisibleGroupIndex == -1 && group != null && offset + desiredHeight > itemSize.Height)
                {
                    firstVisibleGroupIndex = this.ItemsOwner.Items.Groups.IndexOf(group);
                }

                // Runs only once: e.g. a width of 800 with an items panel 780 wide gives an indent
                // of 20, and measure is invalidated so every extent is recomputed with the
                // narrower width.
                if (this.itemsPanelIndent == null && itemGroupingPanel != null && itemGroupingPanel.ActualWidth > 0)
                {
                    this.itemsPanelIndent = finalSize.Width - itemGroupingPanel.ActualWidth;
                    this.InvalidateMeasure();
                }
            }

            this.FirstVisibleGroupIndex = firstVisibleGroupIndex;
            return finalSize;
        }

        /// <summary>
        /// Accessors for the attached offset; both throw ArgumentNullException for a null target.
        /// </summary>
        public static double GetVerticalGroupOffset(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (double)obj.GetValue(VerticalGroupOffsetProperty);
        }

        public static void SetVerticalGroupOffset(DependencyObject obj, double value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(VerticalGroupOffsetProperty, value);
        }

        /// <summary>
        /// When a handler is attached to StoryboardCompletedOverride, it replaces the base
        /// completion behavior for that call.
        /// </summary>
        protected override void OnStoryboardCompleted()
        {
            EventHandler<EventArgs> handler = StoryboardCompletedOverride;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
            else
            {
                base.OnStoryboardCompleted();
            }
        }

        private event EventHandler<EventArgs> StoryboardCompletedOverride;

        /// <summary>
        /// Removes itself, so a handler attached through this method runs once and the base
        /// behavior resumes afterwards.
        /// </summary>
        private void VirtualizingGroupingPanel_StoryboardCompletedOverride(object sender, EventArgs e)
        {
            this.StoryboardCompletedOverride -= new EventHandler<EventArgs>(VirtualizingGroupingPanel_StoryboardCompletedOverride);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Index, among the view's groups, of the first group counted as visible; it is updated on
        /// every arrange.
        /// </summary>
        public int FirstVisibleGroupIndex
        {
            get { return (int)this.GetValue(FirstVisibleGroupIndexProperty); }
            set { this.SetValue(FirstVisibleGroupIndexProperty, value); }
        }

        public static readonly DependencyProperty FirstVisibleGroupIndexProperty = DependencyProperty.Register("FirstVisibleGroupIndex", typeof(int), typeof(VirtualizingGroupingPanel));

        #endregion

        /// <summary>
        /// Linear search of the realized containers by reference equality on DataContext; Cast
        /// throws InvalidCastException if any child is not a GroupItem.
        /// </summary>
        private GroupItem GetGroup(Object dataContext)
        {
            return InternalChildren.Cast<GroupItem>().Where((item) => { return item.DataContext == dataContext; }).FirstOrDefault();
        }

        private Expander GetExpander(Object dataContext)
        {
            GroupItem groupFromDataContext = GetGroup(dataContext);
            if (groupFromDataContext != null)
            {
                return VisualTreeHelper.GetChild(groupFromDataContext, 0) as Expander;
            }
            return null;
        }

        public void ScrollIndexIntoView(int index)
        {
            BringIndexIntoView(index);
        }

        /// <summary>
        /// Turns a flat item index across all groups into a vertical position: it adds each group's
        /// header, adds the estimated extent of each group before the target, then adds the row
        /// within the target group. Example with header 30, item height 100, 4 items per row and
        /// groups of 6 and 10 items: index 9 passes the first group, becoming 3 with offset 30 plus
        /// its extent (200 if that is two rows), then the second header gives 260 and row 3 / 4 =
        /// 0.
        /// </summary>
        protected override void BringIndexIntoView(int index)
        {
            base.BringIndexIntoView(index);

            if (index < 0)
            {
                return;
            }

            Size itemSize = VirtualizingGroupingItemsPanel.GetItemSize(this);
            var groups = this.ItemsOwner.Items.Groups;
            // Before the first measure no header height is known, so only the base behavior runs.
            if (groups == null || this.headerPanelHeight == null)
            {
                return;
            }

            double offset = 0;
            int groupIndex = 0;
            double availableExtentWidth = this.ExtentWidth - this.ItemsPanelIndent;
            int itemRow = 0;
            foreach (CollectionViewGroup item in groups)
            {
                offset += this.headerPanelHeight.Value;

                if (item.ItemCount <= index)
                {
                    index -= item.ItemCount;

                    // Get the actual known extent for ceratin amount of items with the data we have
                    Size extent = VirtualizingGroupingItemsPanel.CalculateExtent(availableExtentWidth, itemSize, item.ItemCount);
                    offset += extent.Height;
                }
                else
                {
                    int itemsPerRow = VirtualizingGroupingItemsPanel.CalculateItemsPerRow(availableExtentWidth, itemSize);
                    itemRow = index / itemsPerRow;
                    offset += itemSize.Height * itemRow;

                    break;
                }

                groupIndex++;
            }

            // An item above the view is scrolled to with 10 pixels of padding; when it sits in a
            // group's first row, the header height is also subtracted.
            if (offset < this.VerticalOffset)
            {
                // We need some extra padding on top so user can see the preceding group because the 
                // index is handled from the top of the items area... so basically the items are 
                // highlighted to edges... ugly
                if (itemRow == 0)
                {
                    SetVerticalOffset(offset - headerPanelHeight.Value - 10);
                }
                else
                {
                    SetVerticalOffset(offset - 10);
                }
            }
            else if (offset + itemSize.Height - this.ActualHeight >= this.VerticalOffset)
            {
                // Example: offset 900, item height 100 and height 600 give 400, so from a current
                // offset of 300 the view scrolls to 400 and the item's bottom meets the lower
                // edge.
                SetVerticalOffset(offset + itemSize.Height - this.ActualHeight);
            }
        }

        protected override Size ItemSize
        {
            get { return VirtualizingGroupingItemsPanel.GetItemSize(this); }
        }

        protected override double MouseWheelLineFactor
        {
            get { return 1.0; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    {
                        // Navigation needs a DataContext implementing IDirectionKeySelector;
                        // without one the key is left unhandled.
                        IDirectionKeySelector dataContext = DataContext as IDirectionKeySelector;
                        if (dataContext == null)
                        {
                            break;
                        }
                        // The key is marked handled before the range check, so a press with no
                        // valid target is still consumed.
                        e.Handled = true;
                        int lastFocusedIndex = dataContext.GetLastestFocusedItemIndex();
                        int targetIndex = GetTargetIndexForKeyNavigation(e.Key, lastFocusedIndex);
                        if ((targetIndex < 0) || (targetIndex > this.ItemsOwner.Items.Count - 1))
                            break;
                        dataContext.SelectByDirectionKey(targetIndex);
                        this.ScrollIndexIntoView(targetIndex);
                        break;
                    }
            }
        }

        #region internal methods...
        /// <summary>
        /// Left and Right move by one flat index across group boundaries, while Up and Down use
        /// group-aware row logic; items per row come from the extent of all items laid out at the
        /// current width minus the indent.
        /// </summary>
        private int GetTargetIndexForKeyNavigation(Key key, int latestFocusedIndex)
        {
            int itemsCount = this.ItemsOwner.Items.Count;
            Size itemSize = this.ItemSize;
            Size size = (VirtualizingGroupingItemsPanel.CalculateExtent(this.ActualWidth - this.ItemsPanelIndent, itemSize, itemsCount));
            double extentWidth = size.Width;

            int itemsPerRow = VirtualizingGroupingItemsPanel.CalculateItemsPerRow(extentWidth, itemSize);
            int targetIndex = -1;
            switch (key)
            {
                case Key.Left:
                    {
                        targetIndex = latestFocusedIndex - 1;
                        break;
                    }
                case Key.Right:
                    {
                        targetIndex = latestFocusedIndex + 1;
                        break;
                    }
                case Key.Up:
                    {
                        targetIndex = GetTargetIndexForUp(latestFocusedIndex, itemsPerRow, 1);
                        break;
                    }
                case Key.Down:
                    {
                        targetIndex = GetTargetIndexForDown(latestFocusedIndex, itemsPerRow, 1);
                        break;
                    }
            }
            return targetIndex;
        }

        /// <summary>
        /// Moves up one row inside the group, or into the previous group's last row while keeping
        /// the column. Example with 4 per row: from column 2 of a group's first row, focus steps to
        /// the previous group's last item. If GetItemGroupInfo reports that group as 7 items in 2
        /// rows starting at index 3, rowsToMove stays 1 and the target is (2 - 1) * 4 + 2 = 6,
        /// which is index 9.
        /// </summary>
        private int GetTargetIndexForUp(int focusedIndex, int itemsPerRow, int rowsToMove)
        {
            int itemsToMove = (itemsPerRow * rowsToMove);
            ItemGroupInfo currentItemGroupInfo = GetItemGroupInfo(focusedIndex, itemsPerRow);

            // A negative GroupIndex means no group info was found, so focus stays where it is.
            if (currentItemGroupInfo.GroupIndex < 0)
            {
                return focusedIndex;
            }

            if (currentItemGroupInfo.ItemIndexInGroup >= itemsToMove)
            {
                return focusedIndex - itemsToMove;
            }

            focusedIndex -= currentItemGroupInfo.ItemIndexInGroup + 1;
            if (focusedIndex >= 0)
            {
                rowsToMove -= currentItemGroupInfo.ItemRow;

                ItemGroupInfo targetItemGroupInfo = GetItemGroupInfo(focusedIndex, itemsPerRow);
                if (targetItemGroupInfo.GroupIndex < 0)
                {
                    return focusedIndex;
                }

                int targetItemIndex = (Math.Max(0, targetItemGroupInfo.RowCount - rowsToMove) * itemsPerRow) + currentItemGroupInfo.ItemColumn;
                if (targetItemIndex < targetItemGroupInfo.ItemsInGroup)
                {
                    return targetItemGroupInfo.FirstItemIndexInGroup + targetItemIndex;
                }
                // When the column does not exist in that row, the same column one row higher is
                // used, or the group's first item when that index is not positive.
                targetItemIndex -= itemsPerRow;
                if (targetItemIndex > 0)
                {
                    return targetItemGroupInfo.FirstItemIndexInGroup + targetItemIndex;
                }
                return targetItemGroupInfo.FirstItemIndexInGroup;
            }
            // Reached from the first group; -1 lies outside the range OnKeyDown accepts, so
            // nothing happens.
            return -1;
        }

        /// <summary>
        /// Mirror of the upward case. Example with 4 per row and a 6-item group: from in-group
        /// index 3 (row 0, column 3), index 7 lies beyond the group, but row 1 is the last row, so
        /// focus goes to the group's last item instead of leaving the group.
        /// </summary>
        private int GetTargetIndexForDown(int focusedIndex, int itemsPerRow, int rowsToMove)
        {
            int itemsToMove = (itemsPerRow * rowsToMove);
            ItemGroupInfo currentItemGroupInfo = GetItemGroupInfo(focusedIndex, itemsPerRow);

            if (currentItemGroupInfo.GroupIndex < 0)
            {
                return focusedIndex;
            }

            if (currentItemGroupInfo.ItemIndexInGroup + itemsToMove < currentItemGroupInfo.ItemsInGroup)
            {
                return focusedIndex + itemsToMove;
            }

            int currentLastRow = currentItemGroupInfo.RowCount - 1;
            if (currentItemGroupInfo.ItemRow + rowsToMove == currentLastRow)
            {
                return currentItemGroupInfo.FirstItemIndexInGroup + (currentItemGroupInfo.ItemsInGroup - 1);
            }

            // First index of the next group; rowsToMove becomes 0 when leaving from the last row,
            // so the target is the same column in the next group's first row, or its first item
            // when that row is shorter.
            focusedIndex = currentItemGroupInfo.FirstItemIndexInGroup + currentItemGroupInfo.ItemsInGroup;
            if (focusedIndex < this.ItemsOwner.Items.Count)
            {
                rowsToMove -= (currentItemGroupInfo.RowCount - currentItemGroupInfo.ItemRow);

                ItemGroupInfo targetItemGroupInfo = GetItemGroupInfo(focusedIndex, itemsPerRow);
                if (targetItemGroupInfo.GroupIndex < 0)
                {
                    return focusedIndex;
                }

                int targetItemIndex = (Math.Min(rowsToMove, targetItemGroupInfo.RowCount - 1) * itemsPerRow) + currentItemGroupInfo.ItemColumn;
                if (targetItemIndex < targetItemGroupInfo.ItemsInGroup)
                {
                    return targetItemGroupInfo.FirstItemIndexInGroup + targetItemIndex;
                }
                targetItemIndex -= itemsPerRow;
                if (targetItemIndex > 0)
                {
                    return targetItemGroupInfo.FirstItemIndexInGroup + targetItemIndex;
                }
                return targetItemGroupInfo.FirstItemIndexInGroup;
            }
            // Past the last group, this equals the item count, which OnKeyDown rejects as out of
            // range.
            return focusedIndex;
        }
        #endregion
    }
}
