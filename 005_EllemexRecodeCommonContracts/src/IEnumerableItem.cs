/*
 * Extension methods that walk an IItem tree through its FirstChild and Next links. Both are lazy
 * iterators and yield nothing for a null item.
 */
using System.Collections.Generic;

namespace Ellemex.Recode.CommonContracts
{
    public static class IEnumerableItem
    {
        /// <summary>
        /// Walks the tree pre-order and depth-first: each child comes before its own subtree, and
        /// then its next sibling follows. Each level nests another iterator, so a deeper tree adds
        /// cost to every item it yields.
        /// </summary>
        public static IEnumerable<IItem> Descendants(this IItem item)
        {
            if (item != null)
            {
                IItem childItem = item.FirstChild;
                while (childItem != null)
                {
                    yield return childItem;
                    foreach (IItem descendant in Descendants(childItem))
                    {
                        yield return descendant;
                    }
                    childItem = childItem.Next;
                }
            }
        }

        public static IEnumerable<IItem> ImmediateChildren(this IItem item)
        {
            if (item != null)
            {
                IItem childItem = item.FirstChild;
                while (childItem != null)
                {
                    yield return childItem;
                    childItem = childItem.Next;
                }
            }
        }
    }
}
