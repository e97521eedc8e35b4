/*
 * Orders two longs for sorting by returning -1, 0 or 1 from comparisons rather than subtraction,
 * so extremes like long.MinValue against long.MaxValue still order correctly; the overloads differ
 * only in their direction type.
 */
using System.ComponentModel;

namespace SelleVan.EditingUI
{
    public class LongCompare
    {
        public static int Compare(long x, long y, ListSortDirection? direction)
        {
            int result = -1;
            
            if (x == y)
            {
                result = 0;
            }
            else
            {
                result = (x > y) ? 1 : -1;

                // A null direction counts as ascending; only Descending flips the sign, so 5
                // versus 3 gives -1.
                if ((direction == ListSortDirection.Descending) && (direction != null))
                {
                    result *= -1;
                }
            }

            return result;
        }

        /// <summary>
        /// Same ordering, keyed on the media sort direction enum.
        /// </summary>
        public static int Compare(long x, long y, Common.MediaSortDirection direction)
        {
            int result = -1;
            
            if (x == y)
            {
                result = 0;
            }
            else
            {
                result = (x > y) ? 1 : -1;
                
                if (direction == Common.MediaSortDirection.Descending)
                {
                    result *= -1;
                }
            }

            return result;
        }
    }
}
