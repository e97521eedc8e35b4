// Stand-in for the NMCoFoundation COM string list: keeps the strings added and enumerates them in order.
namespace NMCoFoundationLib
{
    using System.Collections.Generic;

    public class NMCFStringListClass : INMCFConstStringList
    {
        private readonly List<string> _items = new List<string>();

        public void Add(string item)
        {
            _items.Add(item);
        }

        public INMCFStringEnumerator GetEnumerator()
        {
            return new NMCFStringEnumeratorClass(_items.ToArray());
        }
    }
}
