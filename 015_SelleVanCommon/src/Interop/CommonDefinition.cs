using System;
using System.Drawing;
using System.Security;

namespace SelleVan.Common.Interop
{
    /// <summary>
    /// source: DirectShow API
    /// </summary>
    public enum FilterState
    {
        /// <summary>
        /// Stopped 0, Paused 1 and Running 2 are the numbers of DirectShow's FILTER_STATE. Keep the
        /// order so that a state read from a filter maps to the right member.
        /// </summary>
        Stopped,
        Paused,
        Running
    }
    #region flag enum

    /// <summary>
    /// Each value must equal the Direct3D 9 constant of the same name, since the number is passed
    /// on as is. These are single choices numbered 1 to 4, so compare with ==.
    /// HasFlag(D3DDEVTYPE_HAL) is also true for D3DDEVTYPE_SW, because 3 = 1 | 2.
    /// </summary>
    [Flags]
    public enum D3DDEVTYPE
    {
        /// <summary>Hardware rasterization. Shading is done by using either hardware or a combination of hardware and software. 
        /// The Direct3D reference rasterizer is considered hardware even if it is run in software.
        /// </summary>
        D3DDEVTYPE_HAL = 1,

        /// <summary>Reference rasterization. Shading is done by using software. 
        /// This device type is no longer recommended for apps because the developer.
        /// </summary> 
        D3DDEVTYPE_REF = 2,

        /// <summary>Microsoft DirectX (DX)10.1: Specifies a Direct3D device type that uses a combination
        ///  of hardware and software, such as, software vertex processing and hardware pixel rasterization.
        ///  This device type is available only in DX9Ex. For info about using DX9Ex, see Graphics APIs and Valid Usage.
        /// </summary>
        D3DDEVTYPE_SW = 3,

        /// <summary>DirectX 10.1: Specifies a Direct3D device type that does not perform any rendering. 
        /// This device type also does not write to the back buffer. The Nullref device type is a development 
        /// and debugging tool and is only available in DX9Ex. To use this device type, the user must have system 
        /// administrator privileges, the DX9Ex runtime must be enabled, and the debug mode must be enabled. 
        /// For more information about using Nullref devices, see Nullref Device .
        /// </summary>
        D3DDEVTYPE_NULLREF = 4
    }

    /// <summary>
    /// Numbers must match the native scan line ordering constants; 0 is also the default value.
    /// </summary>
    public enum D3DSCANLINEORDERING
    {
        D3DSCANLINEORDERING_UNKNOWN = 0,
        D3DSCANLINEORDERING_PROGRESSIVE = 1,
        D3DSCANLINEORDERING_INTERLACED = 2
    }

    /// <summary>
    /// Values are the Direct3D 9 swap effect numbers 1 to 3; compare with ==. D3DSWAPEFFECT_COPY
    /// (3) contains the bits of DISCARD (1) and FLIP (2).
    /// </summary>
    [Flags]
    public enum D3DSWAPEFFECT
    {
        /// <summary>The presentation area (the client area of the targeted window) is filled with black, 
        /// when the swap chain is presented and the adapter does not have hardware resources to retain 
        /// the previous display content.
        /// </summary>
        D3DSWAPEFFECT_DISCARD = 1,

        /// <summary>Unsupported for Direct3D 9Ex applications. Use the D3DSWAPEFFECT_DISCARD 
        /// or D3DSWAPEFFECT_FLIPEX flag instead.
        /// </summary>
        D3DSWAPEFFECT_FLIP = 2,

        /// <summary>Unsupported for Direct3D 9Ex applications. Use the D3DSWAPEFFECT_DISCARD 
        /// or D3DSWAPEFFECT_FLIPEX flag instead.
        /// </summary>
        D3DSWAPEFFECT_COPY = 3
    }

    /// <summary>
    /// These are real bit flags and combine with |, e.g. LOCKABLE_BACKBUFFER | VIDEO = 0x11.
    /// </summary>
    [Flags]
    public enum D3DPRESENTFLAG
    {
        /// <summary>This flag enables an application to create a lockable back buffer. 
        /// This flag is provided to enable an application to create a back buffer lockable 
        /// even for multisample back buffers. This flag is optional and incurs a performance 
        /// reduction if specified.
        /// </summary>
        D3DPRESENTFLAG_LOCKABLE_BACKBUFFER = 0x00000001,

        /// <summary>The contents of the depth stencil buffer are invalidated, or discarded  
        /// when the Present or PresentEx method is called. When this flag is set, an application 
        /// can set depth/stencil discard hints by calling the IDirect3DDevice9::SetRenderState 
        /// method with appropriate discard hints. The discard hints cause the runtime to discard 
        /// filtered depth/stencil information before Present operation. It is valid to use the 
        /// D3DRS_POINTSIZE, D3DRS_POINTSIZE_MAX, and D3DRS_POINTSIZE_MIN render states to specify 
        /// the width or height fields of a texture as a D3DRS_ value that is used to set these render states.
        /// </summary>
        D3DPRESENTFLAG_DISCARD_DEPTHSTENCIL = 0x00000002,

        /// <summary>Indicates that the app's device window is not the entire window,  
        /// so the runtime will not optimize by doing a blt instead of the requested flip.
        /// </summary>
        D3DPRESENTFLAG_DEVICECLIP = 0x00000004,

        /// <summary>Indicates that the swap chain is used for video.
        /// </summary>
        D3DPRESENTFLAG_VIDEO = 0x00000010
    }

    #endregion flag enum 

    #region interoper struct

    /// <summary>
    /// Field order and types mirror the native creation parameters struct. The fields are private,
    /// so values arrive only through marshalling. hFocusWindow is pointer-sized, so the struct is
    /// larger in a 64-bit process.
    /// </summary>
    public struct D3DDEVICE_CREATION_PARAMETERS
    {
        private uint AdapterOrdinal;
        private D3DDEVTYPE DeviceType;
        private IntPtr hFocusWindow;
        private int BehaviorFlags;
    }

    public struct D3DDISPLAYMODE
    {
        public UInt32 Width;
        public UInt32 Height;
        public UInt32 RefreshRate;
        public D3DFORMAT Format;
    }

    /// <summary>
    /// Direct3D 9Ex expects Size to hold the size of this struct, as Marshal.SizeOf reports it,
    /// before the struct is passed in. The remaining fields repeat D3DDISPLAYMODE in the same
    /// order.
    /// </summary>
    public struct D3DDISPLAYMODEEX
    {
        public UInt32 Size;
        public UInt32 Width;
        public UInt32 Height;
        public UInt32 RefreshRate;
        public D3DFORMAT Format;
        public D3DSCANLINEORDERING ScanLineOrdering;
    }

    /// <summary>
    /// Field order matches the native pixel shader 2.0 caps struct. Reordering shifts the offsets
    /// of every later field.
    /// </summary>
    public struct D3DPSHADERCAPS2_0
    {
        private Int32 Caps;
        private Int32 DynamicFlowControlDepth;
        private Int32 NumTemps;
        private Int32 StaticFlowControlDepth;
        private Int32 NumInstructionSlots;
    }

    /// <summary>
    /// Same layout rule as the pixel shader caps, with no instruction slot count.
    /// </summary>
    public struct D3DVSHADERCAPS2_0
    {
        private Int32 Caps;
        private Int32 DynamicFlowControlDepth;
        private Int32 NumTemps;
        private Int32 StaticFlowControlDepth;
    }
    #endregion interoper struct
}
