/*
 * A base for virtualizing panels. It drops realized containers when items are removed, replaced or
 * moved, and removes containers whose items fall outside a visible index range unless they hold
 * focus. It also inserts new containers, telling their view model about them first. A subclass is
 * expected to call CleanUpItems and InsertNewContainer from its own measuring code with the range
 * it computes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SelleVan.EditingUI;

namespace SelleVan.EditingUI
{
    public abstract class VirtualizingPanelBase : VirtualizingPanel
    {
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            // Only removal, replacement and move are handled; additions and resets leave the
            // current children as they are.
            switch (args.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    // Position.Index counts realized children, and ItemUICount is how many
                    // containers the change affects.
                    this.RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
        }
        
        protected void CleanUpItems(int firstVisibleItemIndex, int lastVisibleItemIndex)
        {
            var children = this.InternalChildren;
            var generator = this.ItemContainerGenerator;
            // Walks from the last child down, so removing one child does not shift the indexes
            // still to be visited.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                var childGeneratorPos = new GeneratorPosition(i, 0);
                // This gives -1 when the child's position does not map to an item.
                int itemIndex = generator.IndexFromGeneratorPosition(childGeneratorPos);


                // With a visible range of 10 to 20, a child showing item 25 is removed and a child
                // showing item 15 is kept; a child at -1 is also below the range.
                if (itemIndex < firstVisibleItemIndex || itemIndex > lastVisibleItemIndex)
                {
                    // A focused child is kept even when out of range.
                    if (!children[i].IsFocused)
                    {
                        // The generator is told only about children that still map to an item; the
                        // child itself is removed either way.
                        if (itemIndex >= 0)
                        {
                            generator.Remove(childGeneratorPos, 1);
                        }
                        RemoveInternalChildRange(i, 1);
                    }
                }
            }
        }
        
        protected void InsertNewContainer(int childIndex, FrameworkElement child)
        {
            if (child == null)
            {
                throw new ArgumentNullException("child");
            }
            // A view model that implements IVirtualizingAware receives the container before it
            // joins the panel.
            var item = child.DataContext as IVirtualizingAware;
            if (item != null)
            {
                item.IsRendering(child);
            }

            // An index at or past the end appends the child; otherwise it is inserted at that
            // index.
            if (childIndex >= this.InternalChildren.Count)
            {
                this.AddInternalChild(child);
            }
            else
            {
                this.InsertInternalChild(childIndex, child);
            }

            // Preparing the container comes after it has joined the panel's children.
            this.ItemContainerGenerator.PrepareItemContainer(child);
        }
    }
}
