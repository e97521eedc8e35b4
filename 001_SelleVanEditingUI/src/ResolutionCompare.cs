using System.ComponentModel;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Compares picture sizes by their pixel count, then by width; a descending direction turns
    /// the order round.
    /// </summary>
    public class ResolutionCompare
    {
        public static int Compare(VMDResolution x, VMDResolution y, ListSortDirection? direction)
        {
            long xPixels = (long)x.Width * x.Height;
            long yPixels = (long)y.Width * y.Height;
            int result = xPixels != yPixels ? xPixels.CompareTo(yPixels) : x.Width.CompareTo(y.Width);
            if (direction == ListSortDirection.Descending)
            {
                result *= -1;
            }
            return result;
        }
    }
}
