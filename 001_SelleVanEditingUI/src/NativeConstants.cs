/*
 * Win32 window style, message, extended-style index, layered-window and SetWindowPos flag values,
 * kept as integer constants for native interop calls.
 */
namespace SelleVan.EditingUI
{
    public class NativeConstants
    {
        public const int WS_VISIBLE = 0x10000000;
        public const int WS_CHILD = 0x40000000;
        public const int WM_SIZE = 0x5;
        public const int WM_WINDOWPOSCHANGED = 0x47;
        public const int WM_CLOSE = 0x10;
        public const int WM_LBUTTONDOWN = 0x201;
        public const int WM_PAINT = 0x000F;
        /// <summary>
        /// Negative index passed to GetWindowLong or SetWindowLong to reach the extended style
        /// bits.
        /// </summary>
        public const int GWL_EXSTYLE = -20;
        public const int WS_EX_LAYERED = 0x00080000;
        public const int WS_EX_NOACTIVATE = 0x08000000;
        public const int LWA_ALPHA = 0x00000002;
        public const int LWA_COLORKEY = 0x00000001;
        /// <summary>
        /// These SetWindowPos values are single bits meant to be combined with bitwise OR.
        /// </summary>
        public const int SWP_NOZORDER = 0x0004;
        public const int SWP_NOMOVE = 0x0002;
        public const int SWP_NOSIZE = 0x0001;
    }
}
