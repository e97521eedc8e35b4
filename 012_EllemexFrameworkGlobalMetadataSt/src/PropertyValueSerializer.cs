/*
 * Converts a property value into a pair of strings for the Properties table, a type tag and an
 * invariant-culture text, and converts such a pair back. Write picks the tag from the runtime type
 * in a fixed order and throws GlobalMetadataStoreException for any type not listed. Read switches
 * on the tag and must recognize every tag that Write can produce, so a new value type needs a
 * branch in both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// Turns a property value into the type name and invariant text the database keeps, and back.
    /// </summary>
    static class PropertyValueSerializer
    {
        internal static void Write(object value, out string valueType, out string text)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            if (value == null)
            {
                // A null value stores a null text, which Read turns back into null without looking
                // at it.
                valueType = "Null";
                text = null;
            }
            else if (value is string)
            {
                valueType = "String";
                text = (string)value;
            }
            else if (value is int)
            {
                valueType = "Int32";
                text = ((int)value).ToString(c);
            }
            else if (value is long)
            {
                valueType = "Int64";
                text = ((long)value).ToString(c);
            }
            else if (value is bool)
            {
                valueType = "Boolean";
                // Stored as 1 or 0; Read treats any text other than 1 as false.
                text = (bool)value ? "1" : "0";
            }
            else if (value is double)
            {
                valueType = "Double";
                // The R format writes enough digits for Read's double.Parse to give back the same
                // double.
                text = ((double)value).ToString("R", c);
            }
            else if (value is DateTime)
            {
                var time = (DateTime)value;
                valueType = "DateTime";
                // Ticks and kind are joined by a semicolon, so a UTC value of 630000000000000000
                // ticks becomes 630000000000000000;1 and keeps both on reading.
                text = time.Ticks.ToString(c) + ";" + ((int)time.Kind).ToString(c);
            }
            else if (value is Dimension)
            {
                var dimension = (Dimension)value;
                valueType = "Dimension";
                text = dimension.Width.ToString(c) + ";" + dimension.Height.ToString(c);
            }
            else if (value is byte[])
            {
                valueType = "Bytes";
                text = Convert.ToBase64String((byte[])value);
            }
            else if (value is IEnumerable<string>)
            {
                valueType = "StringList";
                // Each element is Base64 of its UTF-8 bytes, so semicolons inside elements cannot
                // break the split in Read. A null element is stored as an empty string.
                text = string.Join(";", ((IEnumerable<string>)value).Select(s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? string.Empty))));
            }
            else
            {
                throw new GlobalMetadataStoreException("Cannot store a property value of type " + value.GetType().FullName);
            }
        }

        internal static object Read(string valueType, string text)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            switch (valueType)
            {
                case "Null":
                    return null;
                case "String":
                    return text;
                case "Int32":
                    return int.Parse(text, c);
                case "Int64":
                    return long.Parse(text, c);
                case "Boolean":
                    return text == "1";
                case "Double":
                    return double.Parse(text, NumberStyles.Float, c);
                case "DateTime":
                    {
                        string[] parts = text.Split(';');
                        // Expects exactly the two semicolon-separated parts that Write produces;
                        // the second part is the DateTimeKind number.
                        return new DateTime(long.Parse(parts[0], c), (DateTimeKind)int.Parse(parts[1], c));
                    }
                case "Dimension":
                    {
                        string[] parts = text.Split(';');
                        return new Dimension { Width = int.Parse(parts[0], c), Height = int.Parse(parts[1], c) };
                    }
                case "Bytes":
                    return Convert.FromBase64String(text);
                case "StringList":
                    // An empty text means an empty list; splitting it would give one empty
                    // element.
                    return text.Length == 0
                        ? new List<string>()
                        : text.Split(';').Select(s => Encoding.UTF8.GetString(Convert.FromBase64String(s))).ToList();
                default:
                    throw new GlobalMetadataStoreException("Unknown property value type " + valueType);
            }
        }
    }
}
