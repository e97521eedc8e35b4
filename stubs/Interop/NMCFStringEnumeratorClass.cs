// Stand-in for the NMCoFoundation COM string enumerator: walks a snapshot of a list's strings.
namespace NMCoFoundationLib
{
    public class NMCFStringEnumeratorClass : INMCFStringEnumerator
    {
        private readonly string[] _items;
        private int _index = -1;

        public NMCFStringEnumeratorClass(string[] items)
        {
            _items = items;
        }

        public bool MoveNext()
        {
            if (_index < _items.Length) _index++;
            return _index < _items.Length;
        }

        public string GetCurrent()
        {
            return _items[_index];
        }
    }
}
