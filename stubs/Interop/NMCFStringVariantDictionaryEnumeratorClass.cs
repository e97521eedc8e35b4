// Stand-in for the NMCoFoundation COM string-to-variant dictionary enumerator: walks a snapshot of the dictionary's pairs.
namespace NMCoFoundationLib
{
    using System.Collections.Generic;

    public class NMCFStringVariantDictionaryEnumeratorClass : INMCFStringVariantDictionaryEnumerator
    {
        private readonly KeyValuePair<string, object>[] _entries;
        private int _index = -1;

        public NMCFStringVariantDictionaryEnumeratorClass(KeyValuePair<string, object>[] entries)
        {
            _entries = entries;
        }

        public bool MoveNext()
        {
            if (_index < _entries.Length) _index++;
            return _index < _entries.Length;
        }

        public string GetKey()
        {
            return _entries[_index].Key;
        }

        public object GetValue()
        {
            return _entries[_index].Value;
        }
    }
}
