// Stand-in for the DirectShow pin enumerator interface: the call the players make to walk a filter's pins.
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
