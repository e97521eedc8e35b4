// Stand-in for the COM class factory of the DirectShow and editing-engine stand-ins: no COM class is registered here, so creating one fails as it would on a machine without the component.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    internal static class ComStandIn
    {
        /// <summary>REGDB_E_CLASSNOTREG: the class is not registered.</summary>
        internal const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        internal static COMException NotRegistered(string className)
        {
            return new COMException(className + " is not available: no DirectShow or editing-engine component is installed.", REGDB_E_CLASSNOTREG);
        }
    }
}
