// Stand-in for the CmoFw bag (multiset): counts how often each entry was added.
using System.Collections.Generic;

namespace CmoFw.IO
{
    public class Bag<T>
    {
        private readonly Dictionary<T, int> counts = new Dictionary<T, int>();
        private int count;

        /// <summary>Adds one occurrence of the item.</summary>
        public void Add(T item)
        {
            int n;
            counts.TryGetValue(item, out n);
            counts[item] = n + 1;
            count++;
        }

        /// <summary>Removes one occurrence of the item; false if it holds none.</summary>
        public bool Remove(T item)
        {
            int n;
            if (!counts.TryGetValue(item, out n))
            {
                return false;
            }
            if (n == 1)
            {
                counts.Remove(item);
            }
            else
            {
                counts[item] = n - 1;
            }
            count--;
            return true;
        }

        /// <summary>The number of occurrences of the item.</summary>
        public int HowMany(T item)
        {
            int n;
            counts.TryGetValue(item, out n);
            return n;
        }

        /// <summary>The number of occurrences of all items.</summary>
        public int Count
        {
            get { return count; }
        }

        /// <summary>The number of distinct items.</summary>
        public int NumberOfDifferentEntries
        {
            get { return counts.Count; }
        }
    }
}
