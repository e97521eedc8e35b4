// Stand-in for the DirectShow error helper: turns a failed HRESULT into an exception.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public static class DsError
    {
        public const int S_OK = 0;

        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
    }
}
