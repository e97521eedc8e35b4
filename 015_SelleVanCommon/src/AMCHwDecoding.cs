using System;

namespace SelleVan.Common
{
    /// <summary>
    /// Bits of AMCMethods.GetPartHWDecodingOption: the graphics vendors whose hardware decoder the core can use.
    /// </summary>
    [Flags]
    public enum AMCHwDecoding : long
    {
        HW_4_DECODE_NVIDIA = 0x1,
        HW_4_DECODE_AMD = 0x2,
        HW_4_DECODE_INTEL = 0x4,
    }
}
