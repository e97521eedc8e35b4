// Stand-in for the DirectShow media type enumerator interface.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IEnumMediaTypes
    {
        [PreserveSig]
        int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, IntPtr pcFetched);
    }
}
