using System;
using System.ComponentModel;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Compares texts as the culture sorts them, ignoring case; a descending direction turns the
    /// order round. A null text sorts first.
    /// </summary>
    public class StringCompare
    {
        public static int Compare(string x, string y, ListSortDirection? direction)
        {
            int result = string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase);
            if (direction == ListSortDirection.Descending)
            {
                result *= -1;
            }
            return result;
        }

        public static int Compare(string x, string y, Common.MediaSortDirection direction)
        {
            int result = string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase);
            if (direction == Common.MediaSortDirection.Descending)
            {
                result *= -1;
            }
            return result;
        }
    }
}
