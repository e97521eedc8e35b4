// Stand-in for the NMCoFoundation COM string-to-string dictionary: keeps the values set and enumerates them in insertion order.
namespace NMCoFoundationLib
{
    using System.Collections.Generic;

    public class NMCFStringStringDictionaryClass : INMCFConstStringStringDictionary
    {
        private readonly List<KeyValuePair<string, string>> _entries = new List<KeyValuePair<string, string>>();

        public void SetValue(string key, string value)
        {
            int index = _entries.FindIndex(entry => entry.Key == key);
            if (index >= 0)
                _entries[index] = new KeyValuePair<string, string>(key, value);
            else
                _entries.Add(new KeyValuePair<string, string>(key, value));
        }

        public INMCFStringStringDictionaryEnumerator GetEnumerator()
        {
            return new NMCFStringStringDictionaryEnumeratorClass(_entries.ToArray());
        }
    }
}
