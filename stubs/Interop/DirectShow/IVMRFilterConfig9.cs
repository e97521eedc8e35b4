// Stand-in for the DirectShow VMR-9 configuration interface: the calls the players make to set up the renderer.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IVMRFilterConfig9
    {
        [PreserveSig]
        int SetNumberOfStreams(int dwMaxStreams);

        [PreserveSig]
        int SetRenderingMode(VMR9Mode mode);
    }
}
