/*
 * Orders IGroupItems for a view grouped by duration. Two items fall into the same group when
 * AssetDurationGroupDescription.GetGroupDescription gives equal results for their durations, and
 * InnerGroupCompare then decides their order. Across groups the raw GroupDuration values are
 * compared with GroupbyDir.
 */
using System.Collections;

using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class GroupDurationCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IGroupItems itemX = x as IGroupItems;
            IGroupItems itemY = y as IGroupItems;

            if (itemX != null && itemY != null)
            {
                // This only checks whether the items share a group; the ordering below compares
                // the exact durations, not the group values.
                if (AssetDurationGroupDescription.GetGroupDescription(itemX.GroupDuration) != AssetDurationGroupDescription.GetGroupDescription(itemY.GroupDuration))
                {
                    return LongCompare.Compare(itemX.GroupDuration, itemY.GroupDuration, GroupbyDir);
                }
                return InnerGroupCompare.Compare(itemX, itemY, SortbyMode, SortbyDir);
            }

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
