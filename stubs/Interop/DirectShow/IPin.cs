// Stand-in for the DirectShow pin interface: the connection media type the players read.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IPin
    {
        [PreserveSig]
        int ConnectionMediaType(AMMediaType pmt);
    }
}
