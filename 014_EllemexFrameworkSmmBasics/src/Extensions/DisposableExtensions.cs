using System.Diagnostics;
using System.Globalization;

namespace Ellemex.Framework.SmmBasics.Extensions
{
    /// <summary>
    /// Helpers for the dispose pattern.
    /// </summary>
    public static class DisposableExtensions
    {
        /// <summary>
        /// Reports that an object reached its finalizer without being disposed.
        /// </summary>
        public static void NotDisposedError(this object instance)
        {
            Trace.TraceError(string.Format(CultureInfo.InvariantCulture, "{0} was not disposed.", instance.GetType().FullName));
        }
    }
}
