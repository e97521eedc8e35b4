// Stand-in for the DirectShow VMR-9 aspect ratio interface: the call the players make to keep the video's aspect ratio.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IVMRAspectRatioControl9
    {
        [PreserveSig]
        int SetAspectRatioMode(VMRAspectRatioMode dwARMode);
    }
}
