/*
 * Reads a predefined property through TryGetObject and converts it with the invariant culture, so
 * a missing value gives 0, 0.0 or null instead of an exception.
 */
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Reads a predefined property of a container, giving the type's default when it is missing.
    /// </summary>
    public static class PropertyContainerExtensions
    {
        public static int GetInt32Value(this IPropertyContainer container, PredefinedPropertyKey key)
        {
            object value = container.TryGetObject(PropertyKeyFactory.Create(key));
            // Convert.ToInt32 also accepts a stored long or a numeric string such as "42". It
            // throws OverflowException for a value out of range and FormatException for text that
            // is not a number.
            return value == null ? 0 : System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static double GetDoubleValue(this IPropertyContainer container, PredefinedPropertyKey key)
        {
            object value = container.TryGetObject(PropertyKeyFactory.Create(key));
            return value == null ? 0.0 : System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetStringValue(this IPropertyContainer container, PredefinedPropertyKey key)
        {
            object value = container.TryGetObject(PropertyKeyFactory.Create(key));
            return value == null ? null : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
