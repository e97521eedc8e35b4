using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Turns the media description values of NVCommon (VMDAspectRatio, VMDFrameStruct) back into the
    /// enums the editor's views and settings compare against.
    /// </summary>
    public static class VMDTypeExtensions
    {
        /// <summary>
        /// 4:3, 16:9, 2:1 and 2.21:1 map to their enum members; 0:0 is Unknown and any other ratio is Custom.
        /// </summary>
        public static AspectRatio ToAspectRatio(this VMDAspectRatio ratio)
        {
            if (ratio.Width == 0 || ratio.Height == 0)
            {
                return AspectRatio.Unknown;
            }
            if (ratio.Is4x3)
            {
                return AspectRatio.AR_4_3;
            }
            if (ratio.Is16x9)
            {
                return AspectRatio.AR_16_9;
            }
            if (ratio.Is2x1)
            {
                return AspectRatio.AR_2_1;
            }
            if (ratio.Is221x100)
            {
                return AspectRatio.AR_221x100;
            }
            return AspectRatio.Custom;
        }

        public static FrameStruct ToFrameStruct(this VMDFrameStruct frameStruct)
        {
            return frameStruct.IsInterlaced ? FrameStruct.Interlaced : FrameStruct.Progressive;
        }
    }
}
