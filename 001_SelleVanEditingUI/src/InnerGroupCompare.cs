/*
 * Supplies the ordering inside a group for the group comparers. It picks the item field named by
 * the sort mode and compares it in the requested direction. Ties are broken by GroupName in the
 * same direction, so items with equal dates, durations or labels still get a name order.
 */
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class InnerGroupCompare
    {
        public static int Compare(IGroupItems x, IGroupItems y, SelleVan.Common.SortMode sortbyMode, SelleVan.Common.MediaSortDirection sortbyDir)
        {
            int ret = -1;

            switch (sortbyMode)
            {
                case SortMode.SortByCreateDate:
                case SortMode.SortByModifyDate:
                case SortMode.SortByRecordDate:
                    {
                        // The three date modes map to GroupByDate, GroupByMonth and GroupByYear in
                        // turn, and that mode is passed to GroupTimeCompare along with the two
                        // GroupTime values.
                        GroupMode groupMode;
                        if (sortbyMode == SortMode.SortByCreateDate)
                        {
                            groupMode = GroupMode.GroupByDate;
                        }
                        else if (sortbyMode == SortMode.SortByModifyDate)
                        {
                            groupMode = GroupMode.GroupByMonth;
                        }
                        else
                        {
                            groupMode = GroupMode.GroupByYear;
                        }

                        ret = GroupTimeCompare.Compare(x.GroupTime, y.GroupTime, groupMode, sortbyDir);
                    }
                    break;

                case SortMode.SortByDuration:
                    ret = LongCompare.Compare(x.GroupDuration, y.GroupDuration, sortbyDir);
                    break;

                case SortMode.SortByColorLabel:
                    ret = LableTypeCompare.Compare(x.GroupColorLabel, y.GroupColorLabel, sortbyDir);
                    break;

                // Name order and any unlisted mode return here directly, so they skip the
                // tie-break below.
                case SortMode.SortByName:
                default:
                    return NumericStringCompare.Compare(x.GroupName, y.GroupName, sortbyDir);
            }

            // A tie in date, duration or label mode falls back to name order in the same
            // direction.
            if (ret == 0)
            {
                return NumericStringCompare.Compare(x.GroupName, y.GroupName, sortbyDir);
            }
            return ret;
        }
    }
}
