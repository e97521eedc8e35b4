// Stand-in for the DirectShow filter interface: the pins of a filter.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IBaseFilter
    {
        [PreserveSig]
        int EnumPins(out IEnumPins ppEnum);
    }
}
