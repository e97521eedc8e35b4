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
        // Names the medium caption uses for the modes above (the start page hands the core the
        // numbers above): HDD is the disc, shown with the DVD text.
        HDD = AVCHDMM_WriteToDisc,
        HardDrive = AVCHDMM_WriteToFolder,
        Memory_Stick = AVCHDMM_WriteToMemoryStick,
        SD_Card = AVCHDMM_WriteToSDCard,
        // A medium of its own.
        USB_Stick = 9,
    }

}
