// Stand-in for the DirectShow pin interface: its direction and media types.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IPin
    {
        [PreserveSig]
        int QueryDirection(out PinDirection pPinDir);

        [PreserveSig]
        int EnumMediaTypes(out IEnumMediaTypes ppEnum);

        [PreserveSig]
        int ConnectionMediaType(AMMediaType pmt);
    }
}
