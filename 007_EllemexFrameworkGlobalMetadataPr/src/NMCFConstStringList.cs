/*
 * Exposes a managed list of strings through the data services' COM string-list interface. Nulls
 * are dropped once, when the list is built, and each GetEnumerator call hands out a fresh cursor
 * over the same list.
 */
using System.Collections.Generic;
using System.Linq;
using NMCoFoundationLib;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// A managed string list handed to the data services as their COM string list (the ids of the
    /// properties to extract).
    /// </summary>
    internal class NMCFConstStringList : INMCFConstStringList
    {
        private readonly List<string> strings;

        public NMCFConstStringList(IEnumerable<string> strings)
        {
            // The source sequence is read once and copied, so later changes to it don't show.
            this.strings = strings.Where(s => s != null).ToList();
        }

        public INMCFStringEnumerator GetEnumerator()
        {
            return new StringEnumerator(strings);
        }

        private class StringEnumerator : INMCFStringEnumerator
        {
            private readonly List<string> strings;
            /// <summary>
            /// Starts before the first item. MoveNext stops advancing at Count, so once past the
            /// end it stays there and keeps returning false.
            /// </summary>
            private int index = -1;

            public StringEnumerator(List<string> strings)
            {
                this.strings = strings;
            }

            public bool MoveNext()
            {
                if (index < strings.Count)
                {
                    index++;
                }

                return index < strings.Count;
            }

            public string GetCurrent()
            {
                // Valid only after MoveNext returned true.
                return strings[index];
            }
        }
    }
}
