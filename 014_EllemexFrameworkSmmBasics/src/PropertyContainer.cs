/*
 * Keeps property values in a dictionary keyed by IPropertyKey. Every typed setter goes through
 * SetObject, which stores any non-string sequence of strings as a new List<string>. Typed getters
 * cast the stored object, so a missing key throws SmmException and a value of another type throws
 * InvalidCastException. Clone and Union build new containers through SetObject, so string lists
 * are copied again, while other reference values such as byte arrays are shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Holds property values by key. Timestamps are kept in UTC unless the caller says otherwise;
    /// string lists are kept as copies.
    /// </summary>
    [Serializable]
    public class PropertyContainer : IPropertyContainer
    {
        /// <summary>
        /// Lookups rely on the keys' Equals and GetHashCode overrides.
        /// </summary>
        private readonly Dictionary<IPropertyKey, object> values = new Dictionary<IPropertyKey, object>();

        public void SetObject(IPropertyKey propertyKey, object value)
        {
            if (propertyKey == null)
            {
                throw new ArgumentNullException("propertyKey");
            }

            // A string[] or any other string sequence is stored as a fresh List<string>, so later
            // changes to the caller's collection do not reach the container.
            var strings = value as IEnumerable<string>;
            if (strings != null && !(value is string))
            {
                value = new List<string>(strings);
            }

            values[propertyKey] = value;
        }

        public void SetString(IPropertyKey propertyKey, string value)
        {
            SetObject(propertyKey, value);
        }

        public void SetInt32(IPropertyKey propertyKey, int value)
        {
            SetObject(propertyKey, value);
        }

        public void SetBoolean(IPropertyKey propertyKey, bool value)
        {
            SetObject(propertyKey, value);
        }

        public void SetDouble(IPropertyKey propertyKey, double value)
        {
            SetObject(propertyKey, value);
        }

        public void SetInt64(IPropertyKey propertyKey, long value)
        {
            SetObject(propertyKey, value);
        }

        public void SetTimestamp(IPropertyKey propertyKey, DateTime time, bool toUtc = true)
        {
            // ToUniversalTime treats a time of Unspecified kind as local. Pass toUtc false to keep
            // the time exactly as given.
            SetObject(propertyKey, toUtc ? time.ToUniversalTime() : time);
        }

        public void SetDimension(IPropertyKey propertyKey, Dimension dimension)
        {
            SetObject(propertyKey, dimension);
        }

        public void SetBytes(IPropertyKey propertyKey, byte[] value)
        {
            // The array is stored as it is, not copied, so changes the caller makes later still
            // show through.
            SetObject(propertyKey, value);
        }

        /// <exception cref="SmmException">The container holds no value for the key.</exception>
        public object GetGenericObject(IPropertyKey propertyKey)
        {
            object value;
            // A null key gets the same exception as a missing one.
            if (propertyKey == null || !values.TryGetValue(propertyKey, out value))
            {
                throw new SmmException("The container holds no property " + propertyKey);
            }

            return value;
        }

        public object TryGetObject(IPropertyKey propertyKey)
        {
            object value;
            // Gives null both for a missing key and for a stored null. Use HasProperty to tell
            // them apart.
            return propertyKey != null && values.TryGetValue(propertyKey, out value) ? value : null;
        }

        public string GetString(IPropertyKey propertyKey)
        {
            return (string)GetGenericObject(propertyKey);
        }

        public int GetInt32(IPropertyKey propertyKey)
        {
            // Unboxing needs the exact type, so a value stored with SetInt64 makes GetInt32 throw.
            return (int)GetGenericObject(propertyKey);
        }

        public bool GetBoolean(IPropertyKey propertyKey)
        {
            return (bool)GetGenericObject(propertyKey);
        }

        public double GetDouble(IPropertyKey propertyKey)
        {
            return (double)GetGenericObject(propertyKey);
        }

        public long GetInt64(IPropertyKey propertyKey)
        {
            return (long)GetGenericObject(propertyKey);
        }

        public DateTime GetTimestamp(IPropertyKey propertyKey)
        {
            return (DateTime)GetGenericObject(propertyKey);
        }

        public Dimension GetDimension(IPropertyKey propertyKey)
        {
            return (Dimension)GetGenericObject(propertyKey);
        }

        public byte[] GetBytes(IPropertyKey propertyKey)
        {
            return (byte[])GetGenericObject(propertyKey);
        }

        public bool HasProperty(IPropertyKey propertyKey)
        {
            return propertyKey != null && values.ContainsKey(propertyKey);
        }

        public bool Remove(IPropertyKey propertyKey)
        {
            return propertyKey != null && values.Remove(propertyKey);
        }

        public void RemoveOtherProperties(IEnumerable<IPropertyKey> keysToLeave)
        {
            // A null list of keys to keep clears every property.
            var leave = new HashSet<IPropertyKey>(keysToLeave ?? Enumerable.Empty<IPropertyKey>());
            // ToList takes a snapshot of the keys, because removing from the dictionary while
            // enumerating Keys would throw.
            foreach (IPropertyKey key in values.Keys.Where(k => !leave.Contains(k)).ToList())
            {
                values.Remove(key);
            }
        }

        /// <summary>
        /// A new container with the values of this one and those of the second one this one lacks.
        /// </summary>
        public IPropertyContainer Union(IPropertyContainer second)
        {
            // This container's values win, and the second container only fills keys this one
            // lacks.
            var result = (PropertyContainer)Clone();
            if (second != null)
            {
                foreach (IPropertyKey key in second.PropertyList)
                {
                    if (!result.HasProperty(key))
                    {
                        result.SetObject(key, second.GetGenericObject(key));
                    }
                }
            }

            return result;
        }

        public bool IsEmpty
        {
            get { return values.Count == 0; }
        }

        public Type GetTypeInfo(IPropertyKey propertyKey)
        {
            object value = TryGetObject(propertyKey);
            // Null for a missing key and also for a stored null.
            return value == null ? null : value.GetType();
        }

        public IEnumerable<IPropertyKey> PropertyList
        {
            // Returns a copy, so callers can change the container while they enumerate it.
            get { return values.Keys.ToList(); }
        }

        public void SetStringList(IPropertyKey propertyKey, IEnumerable<string> strings)
        {
            SetObject(propertyKey, new List<string>(strings ?? Enumerable.Empty<string>()));
        }

        public IEnumerable<string> GetStringList(IPropertyKey propertyKey)
        {
            return (IEnumerable<string>)GetGenericObject(propertyKey);
        }

        public IPropertyContainer Clone(IEnumerable<IPropertyKey> keysToCopy = null)
        {
            var result = new PropertyContainer();
            foreach (KeyValuePair<IPropertyKey, object> pair in values)
            {
                // Enumerable.Contains does a linear search of keysToCopy for each stored key.
                if (keysToCopy == null || keysToCopy.Contains(pair.Key))
                {
                    result.SetObject(pair.Key, pair.Value);
                }
            }

            return result;
        }

        #region COM Helper

        public IEnumerable ComPropertyList
        {
            get { return PropertyList.ToList(); }
        }

        public void ComSetStringList(IPropertyKey propertyKey, IEnumerable strings)
        {
            // Turns each element of a non-generic sequence into its ToString text and keeps null
            // elements as null.
            SetStringList(propertyKey, strings == null ? null : strings.Cast<object>().Select(s => s == null ? null : s.ToString()));
        }

        public IEnumerable ComGetStringList(IPropertyKey propertyKey)
        {
            // Hands out a new list, not the stored one.
            return GetStringList(propertyKey).ToList();
        }

        #endregion
    }
}
