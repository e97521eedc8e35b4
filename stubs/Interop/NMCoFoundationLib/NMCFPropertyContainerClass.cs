// Stand-in for the NMCoFoundation COM property container: keeps the values read into it by name and hands them out by type.
namespace NMCoFoundationLib
{
    using System;
    using System.Collections.Generic;

    public class NMCFPropertyContainerClass : INMCFPropertyContainer2
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly NMCFStringListClass _names = new NMCFStringListClass();

        /// <summary>
        /// Keeps the value (string, int, long, double, bool, or int[] { width, height } for a
        /// dimension); a null value is not kept.
        /// </summary>
        public void Add(string name, object value)
        {
            if (value == null || _values.ContainsKey(name))
            {
                return;
            }
            _values[name] = value;
            _names.Add(name);
        }

        public INMCFPropertyValueTypeRegistry GetPropertyValueTypeRegistry()
        {
            throw new NotSupportedException("The data services only read here.");
        }

        public void SetProperty(string name, INMCFPropertyValue value)
        {
            throw new NotSupportedException("The data services only read here.");
        }

        public INMCFConstStringList GetPropertyList()
        {
            return _names;
        }

        public bool HasProperty(string name)
        {
            return _values.ContainsKey(name);
        }

        public PROPERTY_VALUE_TYPE GetBasicTypeInfo(string name)
        {
            PROPERTY_VALUE_TYPE type = GetExactTypeInfo(name);
            return type == PROPERTY_VALUE_TYPE.PV_TYPE_DIMENSION ? PROPERTY_VALUE_TYPE.PV_TYPE_COMPLEX : type;
        }

        public PROPERTY_VALUE_TYPE GetExactTypeInfo(string name)
        {
            object value;
            _values.TryGetValue(name, out value);
            if (value is string) return PROPERTY_VALUE_TYPE.PV_TYPE_STRING;
            if (value is int) return PROPERTY_VALUE_TYPE.PV_TYPE_INT32;
            if (value is long) return PROPERTY_VALUE_TYPE.PV_TYPE_INT64;
            if (value is bool) return PROPERTY_VALUE_TYPE.PV_TYPE_BOOL;
            if (value is double) return PROPERTY_VALUE_TYPE.PV_TYPE_DOUBLE;
            if (value is int[]) return PROPERTY_VALUE_TYPE.PV_TYPE_DIMENSION;
            return PROPERTY_VALUE_TYPE.PV_UNDEFINED;
        }

        public string GetString(string name) { return (string)_values[name]; }

        public int GetLong(string name) { return (int)_values[name]; }

        public long GetInt64(string name) { return (long)_values[name]; }

        public bool GetBoolean(string name) { return (bool)_values[name]; }

        public double GetDouble(string name) { return (double)_values[name]; }

        public object GetBytes(string name) { return _values[name]; }

        public _FILETIME GetTimeStamp(string name)
        {
            long time = ((DateTime)_values[name]).ToFileTimeUtc();
            return new _FILETIME { dwLowDateTime = (uint)time, dwHighDateTime = (uint)(time >> 32) };
        }

        public int GetDimension(string name, ref int width)
        {
            int[] size = (int[])_values[name];
            width = size[0];
            return size[1];
        }
    }
}
