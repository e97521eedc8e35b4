/*
 * Moves a wanted value to what an encoder property allows, then returns the answer of
 * SetValueIfSupported. A list restriction picks the nearest listed value, and a range clamps to
 * its bounds. Otherwise, including an empty list, the value passes unchanged.
 */
using System;
using System.Linq;
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// Sets an encoder property to the allowed value nearest to a wanted value.
    /// </summary>
    public static class EncoderPropertyExtensions
    {
        public static bool SetBestMatchingSupportedValue(this IEncoderProperty<int> property, int value)
        {
            return property.SetValueIfSupported(BestMatch(property, value));
        }

        public static bool SetBestMatchingSupportedValue(this IEncoderProperty<double> property, double value)
        {
            // The double overload returns false for an unsupported property before any matching.
            // The int overload leaves that check to SetValueIfSupported.
            if (!property.IsSupported)
            {
                return false;
            }
            double best = value;
            if (property.Restriction == PropertyRestriction.List && property.SupportedValues != null && property.SupportedValues.Any())
            {
                // OrderBy is stable, so ties go to the earliest listed value. For a wanted 24 with
                // 23 and 25 listed, whichever comes first wins.
                best = property.SupportedValues.OrderBy(v => Math.Abs(v - value)).First();
            }
            else if (property.Restriction == PropertyRestriction.Range && property.SupportedRange != null)
            {
                best = Math.Max(property.SupportedRange.Min, Math.Min(property.SupportedRange.Max, value));
            }
            return property.SetValueIfSupported(best);
        }

        /// <summary>
        /// True when the property offers values to choose from (any value counts when it is not a
        /// list).
        /// </summary>
        public static bool HasSupportedItems<T>(this IEncoderProperty<T> property)
        {
            if (property == null || !property.IsSupported)
            {
                return false;
            }
            return property.Restriction != PropertyRestriction.List || (property.SupportedValues != null && property.SupportedValues.Any());
        }

        private static int BestMatch(IEncoderProperty<int> property, int value)
        {
            if (property.Restriction == PropertyRestriction.List && property.SupportedValues != null && property.SupportedValues.Any())
            {
                // The difference is taken as a long so that values far apart, such as int.MinValue
                // and a positive value, cannot overflow before Math.Abs.
                return property.SupportedValues.OrderBy(v => Math.Abs((long)v - value)).First();
            }
            if (property.Restriction == PropertyRestriction.Range && property.SupportedRange != null)
            {
                // With a range of 100 to 8000, a wanted 9000 gives 8000 and 50 gives 100.
                return Math.Max(property.SupportedRange.Min, Math.Min(property.SupportedRange.Max, value));
            }
            return value;
        }
    }
}
