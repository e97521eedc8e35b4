// Stand-in for the COM class factory of the editing engine stand-ins: the engine is not installed here, so creating one of its classes fails as on a machine without it.
using System;
using System.Runtime.InteropServices;

namespace NEE
{
    internal static class NeComStandIn
    {
        /// <summary>REGDB_E_CLASSNOTREG: the class is not registered.</summary>
        internal const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        internal static COMException NotRegistered(string className)
        {
            return new COMException(className + " is not available: the editing engine is not installed.", REGDB_E_CLASSNOTREG);
        }
    }
}
