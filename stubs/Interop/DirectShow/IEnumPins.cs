// Stand-in for the DirectShow pin enumerator interface.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IEnumPins
    {
        [PreserveSig]
        int Next(int cPins, IPin[] ppPins, IntPtr pcFetched);
    }
}
