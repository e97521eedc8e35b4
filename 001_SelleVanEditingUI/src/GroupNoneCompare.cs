/*
 * Orders IGroupItems when no grouping applies: every pair goes straight to InnerGroupCompare with
 * SortbyMode and SortbyDir, so the whole list sorts as one group.
 */
using System.Collections;

using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class GroupNoneCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IGroupItems itemX = x as IGroupItems;
            IGroupItems itemY = y as IGroupItems;

            if (itemX != null && itemY != null)
            {
                return InnerGroupCompare.Compare(itemX, itemY, SortbyMode, SortbyDir);
            }

            // Returns -1 whenever either argument is not an IGroupItems, null included.
            return -1;
        }

        public SelleVan.Common.MediaSortDirection GroupbyDir
        {
            get; set;
        }

        public SelleVan.Common.MediaSortDirection SortbyDir
        {
            get; set;
        }

        public SelleVan.Common.SortMode SortbyMode
        {
            get; set;
        }
    }
}
