using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// The shell's IEnumIDList COM interface, which IShellFolder.EnumObjects hands out; methods in
    /// vtable order.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214F2-0000-0000-C000-000000000046")]
    internal interface IEnumIDList
    {
        [PreserveSig]
        int Next(uint celt, out IntPtr rgelt, out int pceltFetched);

        [PreserveSig]
        int Skip(uint celt);

        [PreserveSig]
        int Reset();

        [PreserveSig]
        int Clone(out IEnumIDList ppenum);
    }
}
