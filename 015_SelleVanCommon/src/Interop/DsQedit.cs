/*
 * Declares managed mirrors of DirectShow and DirectDraw constants, structures and one COM
 * interface, for code that talks to native media filters through interop. The flag enums are
 * combined bitwise. Some members are zero, and some are masks spanning several bits, so tests must
 * mask rather than compare whole values. The structs fix how data crosses the native boundary.
 * IAMStats gives raw HRESULT access to a filter's named statistics.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 1591

namespace SelleVan.Common.Interop
{
    #region Enumerations
    [Flags] 
    public enum AMPinFlowControl
    {
        None = 0,
        Block = 0x00000001,
    };
    [Flags]
    public enum AMSamplePropertyFlags
    {
        SplicePoint = 0x00000001,
        PreRoll = 0x00000002,
        DataDiscontinuity = 0x00000004,
        TypeChanged = 0x00000008,
        TimeValid = 0x00000010,
        MediaTimeValid = 0x00000020,
        TimeDiscontinuity = 0x00000040,
        FlushOnPause = 0x00000080,
        StopValid = 0x00000100,
        EndOfStream = 0x00000200,
        /// <summary>
        /// Media is 0 and Control is 1, so Control equals SplicePoint, and HasFlag(Media) is true
        /// for any value.
        /// </summary>
        Media = 0,
        Control = 1,
    };

    public enum AMPropertyPin 
    {
        Category = 0, 
	    Medium = 1, 
    };

    [Flags] 
    public enum AMVideoFlag
    {
        /// <summary>
        /// FieldMask covers Field1 and Field2, and InterleavedFrame is 0, so test (flags &amp;
        /// FieldMask). For example 0x21 &amp; 0x3 gives 1, Field1.
        /// </summary>
        FieldMask		= 0x00000003,
        InterleavedFrame	= 0x00000000,
        Field1			= 0x00000001, 
        Field2			= 0x00000002,
        Field1First		= 0x00000004,
        Weave			= 0x00000008,
        /// <summary>
        /// IPBMask covers PSample and BSample, and ISample is 0. For example 0x21 &amp; 0x30 gives
        /// 0x20, BSample, while a result of 0 means ISample.
        /// </summary>
        IPBMask			= 0x00000030,
        ISample			= 0x00000000,
        PSample			= 0x00000010,
        BSample			= 0x00000020,
        RepeatField		= 0x00000040,
    };

    [Flags]
    public enum AMGBF
    {
        None=0,
        PrevFrameSkipped =0x00000001,
        NotAsyncPoint = 0x00000002,
        NoWait = 0x00000004,
        NoDDSurfaceLock = 0x00000008
    }

    [Flags]
    public enum AMRenderExFlags
    {
        None = 0,
        RenderToExistingRenderers = 0x00000001
    }

    [Flags]
    public enum AMGraphConfigReconnect
    {
        None = 0,
        DirectConnect = 0x00000001,
        CacheRemovedFilters = 0x00000002,
        UseOnlyCachedFilters = 0x00000004,
    };

    [Flags]
    public enum AMFilterFlags
    {
        None       = 0,
        Removable  = 0x00000001
    };

    [Flags]
    public enum AMFileSinkFlags
    {
        None = 0,
        OverWrite = 0x00000001,
    }

    [Flags]
    public enum CDef
    {
        None                = 0,
        ClassDefault        = 0x00000001,
        BypassClassManager  = 0x00000002,
        ClassLegacy         = 0x00000004,
        MeritAboveDoNotUse  = 0x00000008,
        DevmonCMGRDevice    = 0x00000010,
        DevmonDMO           = 0x00000020,
        DevmonPNPDevice     = 0x00000040,
        DevmonFilter        = 0x00000080,
        /// <summary>
        /// 0xf0 is the union of the four Devmon bits 0x10, 0x20, 0x40 and 0x80, so masking with it
        /// keeps only those.
        /// </summary>
        DevmonSelectiveMask = 0x000000f0,
    }

    /// <summary>
    /// The backing type is short, so the enum is 16 bits wide wherever it is marshalled.
    /// </summary>
    [Flags]
    public enum DispatchFlags : short
    {
        None           = 0,
        Method         = 0x00000001,
        PropertyGet    = 0x00000002,
        PropertyPut    = 0x00000004,
        PropertyPutRef = 0x00000008,
    }

    #endregion

    #region Structs

    public struct BitmapInfo
    {
        public BitmapInfoHeader bmiHeader;
        /// <summary>
        /// ByValArray marshals the colours inline as 256 ints, 1024 bytes after the header, not as
        /// a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public int[] bmiColors;
    }
    /// <summary>
    /// Pixel format
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct DDPixelFormat
    {
        /// <summary>
        /// Explicit offsets make the fields from 12 to 28 overlap, so the same four bytes are read
        /// under the name that dwFlags selects. Writing one name overwrites its siblings, and the
        /// struct spans 32 bytes.
        /// </summary>
        [FieldOffset(0)]
        public Int32 dwSize;
        [FieldOffset(4)]
        public Int32 dwFlags;
        [FieldOffset(8)]
        public Int32 dwFourCC;
        [FieldOffset(12)]
        public Int32 dwRGBBitCount;
        [FieldOffset(12)]
        public Int32 dwYUVBitCount;
        [FieldOffset(12)]
        public Int32 dwZBufferBitDepth;
        [FieldOffset(12)]
        public Int32 dwAlphaBitDepth;

        [FieldOffset(16)]
        public Int32 dwRBitMask;
        [FieldOffset(16)]
        public Int32 dwYBitMask;

        [FieldOffset(20)]
        public Int32 dwGBitMask;
        [FieldOffset(20)]
        public Int32 dwUBitMask;

        [FieldOffset(24)]
        public Int32 dwBBitMask;
        [FieldOffset(24)]
        public Int32 dwVBitMask;

        [FieldOffset(28)]
        public Int32 dwRGBAlphaBitMask;
        [FieldOffset(28)]
        public Int32 dwYUVAlphaBitMask;
        [FieldOffset(28)]
        public Int32 dwRGBZBitMask;
        [FieldOffset(28)]
        public Int32 dwYUVZBitMask;


    };
    public struct DDColorKey
    {
        public Int32 dw1;
        public Int32 dw2;
    };

    #endregion

    #region Com Interfaces

    #region IAMStats

    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the unmanaged-code permission stack walk. Because the
    /// interface is dual, its slots follow the IDispatch methods.
    /// </summary>
    [SuppressUnmanagedCodeSecurity, ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("bc9bcf80-dcd2-11d2-abf6-00a0c905f375")]
    public interface IAMStats
    {
        /// <summary>
        /// Each PreserveSig method returns the native HRESULT as Int32 instead of throwing, so
        /// callers must check it themselves.
        /// </summary>
        [PreserveSig]
        Int32 Reset();
        [PreserveSig]
        Int32 get_Count(
                out Int32 plCount
        );
        [PreserveSig]
        Int32 GetValueByIndex(
                [In] Int32 lIndex,
                [MarshalAs(UnmanagedType.BStr)] out String szName,
                out Int32 lCount,
                out Double dLast,
                out Double dAverage,
                out Double dStdDev,
                out Double dMin,
                out Double dMax
        );
        [PreserveSig]
        Int32 GetValueByName(
                [In] [MarshalAs(UnmanagedType.BStr)] String szName, 
                out Int32 lIndex,
                out Int32 lCount,
                out Double dLast,
                out Double dAverage,
                out Double dStdDev,
                out Double dMin,
                out Double dMax
        );
        /// <summary>
        /// lCreate marshals as a 4-byte Win32 BOOL, and szName crosses as a BSTR.
        /// </summary>
        [PreserveSig]
        Int32 GetIndex(
                [In] [MarshalAs(UnmanagedType.BStr)] String szName,
                [In] [MarshalAs(UnmanagedType.Bool)] Boolean lCreate,
                out Int32 plIndex
        );
        [PreserveSig]
        Int32 AddValue(
                [In] Int32 lIndex,
                [In] Double dValue
        );
    }
    #endregion

    #endregion
}
