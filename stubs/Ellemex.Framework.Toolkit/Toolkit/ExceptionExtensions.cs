// Stand-in for the Toolkit's exception helpers: tell COM failures and file-system failures apart.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.Toolkit
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// True for an exception raised by a COM call: COMException, or an exception carrying a
        /// failure HRESULT that is not a plain .NET one (FACILITY_URT).
        /// </summary>
        public static bool IsComException(this Exception exception)
        {
            if (exception is COMException || exception is InvalidComObjectException)
            {
                return true;
            }

            int hresult = Marshal.GetHRForException(exception);
            return hresult < 0 && ((hresult >> 16) & 0x1FFF) != 0x13;
        }

        /// <summary>
        /// True for a failure to reach or access a file: IO errors and denied access.
        /// </summary>
        public static bool IsIORelatedException(this Exception exception)
        {
            return exception is IOException || exception is UnauthorizedAccessException;
        }
    }
}
