using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    /// <summary>
    /// The native presentation parameters of a Direct3D 9 device; field order follows the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct D3DPRESENT_PARAMETERS
    {
        public uint BackBufferWidth;
        public uint BackBufferHeight;
        public D3DFORMAT BackBufferFormat;
        public uint BackBufferCount;
        public int MultiSampleType;
        public uint MultiSampleQuality;
        public D3DSWAPEFFECT SwapEffect;
        public IntPtr hDeviceWindow;
        public int Windowed;
        public int EnableAutoDepthStencil;
        public D3DFORMAT AutoDepthStencilFormat;
        public int Flags;
        public uint FullScreen_RefreshRateInHz;
        public uint PresentationInterval;
    }

    /// <summary>
    /// Direct3D 9: the monitor of an adapter and device creation.
    /// </summary>
    public interface IDirect3D9
    {
        IntPtr GetAdapterMonitor(uint adapter);

        [PreserveSig]
        int CreateDevice(uint adapter, D3DDEVTYPE deviceType, IntPtr hFocusWindow, CreateFlags behaviorFlags,
            ref D3DPRESENT_PARAMETERS presentationParameters, out IntPtr returnedDeviceInterface);
    }

    /// <summary>
    /// Direct3D 9Ex: the monitor of an adapter and device creation.
    /// </summary>
    public interface IDirect3D9Ex
    {
        IntPtr GetAdapterMonitor(uint adapter);

        [PreserveSig]
        int CreateDeviceEx(uint adapter, D3DDEVTYPE deviceType, IntPtr hFocusWindow, CreateFlags behaviorFlags,
            ref D3DPRESENT_PARAMETERS presentationParameters, IntPtr fullscreenDisplayMode, out IntPtr returnedDeviceInterface);
    }
}
