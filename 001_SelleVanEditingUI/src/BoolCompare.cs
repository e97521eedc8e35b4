/*
 * Orders two booleans for sorting, with false before true when ascending and the sign flipped when
 * descending.
 */
using System.ComponentModel;

namespace SelleVan.EditingUI
{
    public class BoolCompare
    {
        public static int Compare(bool x, bool y, ListSortDirection? direction)
        {
            int result = -1;

            if (x == y)
            {
                result = 0;
            }
            else
            {
                // Exactly one value is true here, so true versus false gives 1.
                result = (x == true) ? 1 : -1;

                if ((direction == ListSortDirection.Descending) && ( direction != null ))
                {
                    result *= -1;
                }
            }

            return result;
        }
    }
}
