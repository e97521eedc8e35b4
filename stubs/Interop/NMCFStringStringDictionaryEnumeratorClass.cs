// Stand-in for the NMCoFoundation COM string-to-string dictionary enumerator: walks a snapshot of the dictionary's pairs.
namespace NMCoFoundationLib
{
    using System.Collections.Generic;

    public class NMCFStringStringDictionaryEnumeratorClass : INMCFStringStringDictionaryEnumerator
    {
        private readonly KeyValuePair<string, string>[] _entries;
        private int _index = -1;

        public NMCFStringStringDictionaryEnumeratorClass(KeyValuePair<string, string>[] entries)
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

        public string GetValue()
        {
            return _entries[_index].Value;
        }
    }
}
