/*
 * Orders IGroupItems for a view grouped by colour label. Items whose labels differ are ordered by
 * label in GroupbyDir. Items that share a label fall through to InnerGroupCompare with SortbyMode
 * and SortbyDir, so each label's items stay together.
 */
using System.Collections;

using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class GroupColorLabelCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IGroupItems itemX = x as IGroupItems;
            IGroupItems itemY = y as IGroupItems;

            if (itemX != null && itemY != null)
            {
                if (itemX.GroupColorLabel != itemY.GroupColorLabel)
                {
                    return LableTypeCompare.Compare(itemX.GroupColorLabel, itemY.GroupColorLabel, GroupbyDir);
                }
                return InnerGroupCompare.Compare(itemX, itemY, SortbyMode, SortbyDir);
            }

            // x is treated as smaller whenever either argument is not an IGroupItems, null
            // included.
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
