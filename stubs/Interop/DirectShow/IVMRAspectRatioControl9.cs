// Stand-in for the DirectShow VMR-9 aspect ratio interface.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IVMRAspectRatioControl9
    {
        [PreserveSig]
        int SetAspectRatioMode(VMRAspectRatioMode dwARMode);
    }
}
