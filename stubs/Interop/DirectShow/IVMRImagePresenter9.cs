// Stand-in for the DirectShow VMR-9 image presenter interface: the calls the renderer makes to present frames.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IVMRImagePresenter9
    {
        [PreserveSig]
        int StartPresenting(IntPtr dwUserID);

        [PreserveSig]
        int StopPresenting(IntPtr dwUserID);

        [PreserveSig]
        int PresentImage(IntPtr dwUserID, ref VMR9PresentationInfo lpPresInfo);
    }
}
