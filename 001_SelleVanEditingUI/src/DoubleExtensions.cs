using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Comparing doubles within rounding error, written as value.AreClose(other).
    /// </summary>
    public static class DoubleExtensions
    {
        public static bool AreClose(this double value1, double value2)
        {
            return DoubleUtilities.AreClose(value1, value2);
        }

        public static bool IsInfinityOrNaN(this double value)
        {
            return double.IsInfinity(value) || double.IsNaN(value);
        }
    }
}
