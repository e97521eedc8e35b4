/*
 * An immutable key whose identity is the pair of predefined key and property name. The extraction
 * level and legacy id ride along but take no part in equality or hashing.
 */
using System;
using System.Globalization;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// A metadata property key: a predefined key, or a key known by its property name only
    /// (<see cref="PredefinedPropertyKey.NotSpecified"/>). Keys are equal when key and name are.
    /// </summary>
    [Serializable]
    public class PropertyKey : IPropertyKey
    {
        internal PropertyKey(PredefinedPropertyKey key, string propertyName, ExtractionLevel extractionLevel, string legacyId)
        {
            Key = key;
            PropertyName = propertyName;
            ExtractionLevel = extractionLevel;
            LegacyId = legacyId;
        }

        public PredefinedPropertyKey Key { get; private set; }

        public string PropertyName { get; private set; }

        public ExtractionLevel ExtractionLevel { get; private set; }

        public string LegacyId { get; private set; }

        public bool Equals(IPropertyKey other)
        {
            if (other == null)
            {
                return false;
            }

            // The name is compared ordinally, so "Title" and "title" are different keys.
            return Key == other.Key && String.Equals(PropertyName, other.PropertyName, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IPropertyKey);
        }

        public override int GetHashCode()
        {
            // Equal keys have the same name and key, so both ways of hashing agree. A null name
            // falls back to the numeric value of the key.
            return PropertyName == null ? (int)Key : PropertyName.GetHashCode();
        }

        public override string ToString()
        {
            // A key without a name prints as its number.
            return PropertyName ?? ((int)Key).ToString(CultureInfo.InvariantCulture);
        }
    }
}
