// Stand-in for the NMCoFoundation COM string-to-variant dictionary: keeps the values set and enumerates them in insertion order.
namespace NMCoFoundationLib
{
    using System.Collections.Generic;

    public class NMCFStringVariantDictionaryClass : INMCFConstStringVariantDictionary
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void SetValue(string key, object value)
        {
            int index = _entries.FindIndex(entry => entry.Key == key);
            if (index >= 0)
                _entries[index] = new KeyValuePair<string, object>(key, value);
            else
                _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public object GetValue(string key)
        {
            int index = _entries.FindIndex(entry => entry.Key == key);
            return index >= 0 ? _entries[index].Value : null;
        }

        public INMCFStringVariantDictionaryEnumerator GetEnumerator()
        {
            return new NMCFStringVariantDictionaryEnumeratorClass(_entries.ToArray());
        }
    }
}
