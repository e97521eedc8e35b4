/*
 * Describes a property's allowed numeric range as min, max and step, and checks values against it
 * with three overloads. All three test in the same order. A null range or an out-of-bounds value
 * fails, and an all-zero range fails. A zero step accepts any value within bounds, and the bounds
 * themselves pass. Otherwise the offset from Min must be a whole number of steps.
 */
using System;

namespace Ellemex.Recode.CommonContracts.Encoding
{
    public class SupportedValueRange<T>
    {
        public T Min { get; private set; }
        public T Max { get; private set; }
        public T Step { get; private set; }

        public SupportedValueRange(T min, T max, T step)
        {
            Min = min;
            Max = max;
            Step = step;
        }
    }

    public static class RangeHelpers
    {
        public static bool EqualsToDouble(this double source, double target)
        {
            // Uses a tolerance of 0.01, so 2.995 equals 3.0 but 2.98 does not.
            return Math.Abs(source - target) < 0.01;
        }

        public static bool IsValueInRange(SupportedValueRange<int> range, int value)
        {
            if (range == null || range.Min > value || range.Max < value)
            {
                return false;
            }
            // An all-zero range reaches this test only for value 0, and is read as nothing
            // supported.
            if (range.Min == 0 && range.Max == 0 && range.Step == 0)
            {
                return false;
            }
            if (range.Step == 0)
            {
                return true;
            }
            // The bounds pass even when Max is off the step grid. With Min 0, Max 10 and Step 3,
            // the values 0, 9 and 10 pass but 5 does not.
            if (value == range.Min || value == range.Max)
            {
                return true;
            }
            return (value - range.Min) % range.Step == 0;
        }

        public static bool IsValueInRange(SupportedValueRange<long> range, long value)
        {
            if (range == null || range.Min > value || range.Max < value)
            {
                return false;
            }
            if (range.Min == 0L && range.Max == 0L && range.Step == 0L)
            {
                return false;
            }
            if (range.Step == 0L)
            {
                return true;
            }
            if (value == range.Min || value == range.Max)
            {
                return true;
            }
            return (value - range.Min) % range.Step == 0L;
        }

        public static bool IsValueInRange(SupportedValueRange<double> range, double value)
        {
            if (range == null || range.Min > value || range.Max < value)
            {
                return false;
            }
            if (range.Min == 0d && range.Max == 0d && range.Step == 0d)
            {
                return false;
            }
            // Steps below 1 are not checked against a grid, so with Step 0.5 any value within
            // bounds passes.
            if (range.Step == 0d || range.Step < 1d)
            {
                return true;
            }
            if (value.EqualsToDouble(range.Min) || value.EqualsToDouble(range.Max))
            {
                return true;
            }
            return (value - range.Min) % range.Step == 0d;
        }
    }
}
