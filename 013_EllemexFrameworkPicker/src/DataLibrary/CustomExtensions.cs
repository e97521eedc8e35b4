/*
 * Offers two kinds of helper: one reports an exception as a debug failure, the other finds where a
 * data model sits in a sequence of view models. The IndexOf overloads walk the sequence in order
 * and compare each item's DataModel to the given model with ==. They return the first matching
 * position, or -1 when nothing matches. Any exception raised while enumerating is reported through
 * Assert first and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ellemex.Framework.Picker.ViewModels;
using Ellemex.Framework.Picker.DataModel;

namespace Ellemex.Framework.Picker.DataLibrary
{
    public static class CustomExtensions
    {
        public static void Assert(this Exception ex)
        {
            // Trace.Fail hands the full exception text, including its stack trace, to the trace
            // listeners.
            Trace.Fail(ex.ToString());
        }
        public static void Assert(this Exception ex, string message)
        {
            // The caller's message comes first, with a blank line between it and the exception
            // text.
            Trace.Fail(message + "\n\n" + ex.ToString());
        }

        public static int IndexOf(this IEnumerable<FileItemViewModel> collection, FileItemDataModel dataItem)
        {
            try
            {
                int index = 0;
                foreach (FileItemViewModel candidate in collection)
                {
                    // For example, if the third item matches, index is 2 at this point and 2 is
                    // returned.
                    if ((candidate.DataModel) == (dataItem))
                        return index;
                    index++;
                }
                return -1;
            }
            catch (Exception ex)
            {
                ex.Assert();
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }
        /// <summary>
        /// The parameter is typed FileItemDataModel, so a FolderItemDataModel, which derives from
        /// it, can be matched here too.
        /// </summary>
        public static int IndexOf(this IEnumerable<FolderItemViewModel> collection, FileItemDataModel dataItem)
        {
            try
            {
                int index = 0;
                foreach (FolderItemViewModel candidate in collection)
                {
                    if ((candidate.DataModel) == (dataItem))
                        return index;
                    index++;
                }
                return -1;
            }
            catch (Exception ex)
            {
                ex.Assert();
                throw;
            }
        }
    }
}
