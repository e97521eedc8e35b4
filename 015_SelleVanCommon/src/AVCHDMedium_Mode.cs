using System.Diagnostics.Contracts;

namespace SelleVan.Common
{
    /// <summary>
    /// support write AVCHD to removeable media
    /// </summary>
    public enum AVCHDMedium_Mode
    {
        /// <summary>
        /// AVCHDMM_None (0) is the default; the write targets are 1 to 4.
        /// </summary>
        AVCHDMM_None = 0,

        AVCHDMM_WriteToDisc = 1,


        AVCHDMM_WriteToFolder = 2,

        AVCHDMM_WriteToMemoryStick = 3,

        AVCHDMM_WriteToSDCard = 4,
        // Members the callers use, added after the existing ones with values that do not collide.
        HDD = 5,
        HardDrive = 6,
        Memory_Stick = 7,
        SD_Card = 8,
        USB_Stick = 9,
    }

}
