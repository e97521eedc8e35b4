// Stand-in for the DirectShow VMR-9 configuration interface.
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
