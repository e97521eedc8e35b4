/*
 * Wraps a COM string list as IEnumerable<string> through an iterator. The COM enumerator is
 * fetched on the first MoveNext and strings are yielded one by one. The finally block releases
 * both the enumerator and the list when the loop ends or the caller disposes the iterator, so
 * after the first enumeration finishes, the list has been released. A null list yields nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NMCoFoundationLib;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// Enumerates the strings of a COM string list; the list and its enumerator are released when
    /// the enumeration ends.
    /// </summary>
    internal class NMCFStringListEnumerable : IEnumerable<string>
    {
        private readonly INMCFConstStringList list;

        public NMCFStringListEnumerable(INMCFConstStringList list)
        {
            this.list = list;
        }

        public IEnumerator<string> GetEnumerator()
        {
            if (list == null)
            {
                yield break;
            }

            INMCFStringEnumerator enumerator = list.GetEnumerator();
            try
            {
                // A null enumerator from the list counts as an empty list.
                while (enumerator != null && enumerator.MoveNext())
                {
                    yield return enumerator.GetCurrent();
                }
            }
            finally
            {
                Release(enumerator);
                Release(list);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Only runtime-callable wrappers are released; managed implementations such as
        /// NMCFConstStringList are left alone.
        /// </summary>
        private static void Release(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                Marshal.ReleaseComObject(comObject);
            }
        }
    }
}
