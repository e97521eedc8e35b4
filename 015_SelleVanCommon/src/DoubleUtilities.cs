/*
 * Compares doubles with a tolerance that grows with their size. The ordered comparisons are built
 * on AreClose.
 */
using System;

namespace SelleVan.Common
{
    /// <summary>
    /// Compares doubles allowing for rounding error: two values closer than a few ulps of their size are equal.
    /// </summary>
    public static class DoubleUtilities
    {
        private const double DBL_EPSILON = 2.2204460492503131e-016;

        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }
            // For 1 and 1.000000000000001, eps is 12 × 2.22e-16 ≈ 2.66e-15, so the two count as
            // close. The +10 sets a floor near zero: 0 and 1e-15 count as close too.
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * DBL_EPSILON;
            double delta = value1 - value2;
            return (-eps < delta) && (eps > delta);
        }

        public static bool LessThan(double value1, double value2)
        {
            // Strictly less only when the values are not also close, so 1.0 is not less than
            // 1.000000000000001.
            return (value1 < value2) && !AreClose(value1, value2);
        }

        public static bool LessThanOrClose(double value1, double value2)
        {
            return (value1 < value2) || AreClose(value1, value2);
        }

        public static bool GreaterThanOrClose(double value1, double value2)
        {
            return (value1 > value2) || AreClose(value1, value2);
        }
    }
}
