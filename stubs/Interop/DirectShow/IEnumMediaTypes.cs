// Stand-in for the DirectShow media type enumerator interface: the call the players make to walk a pin's media types.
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
