namespace SelleVan.Common
{
    /// <summary>
    /// Converts colours to and from the Win32 COLORREF form 0x00BBGGRR the editing engine stores.
    /// A COLORREF has no alpha: colours read from it are opaque, and alpha is dropped when writing it.
    /// </summary>
    public static class ColorTranslator
    {
        public static int TranslateMediaColorToWin32Color(System.Windows.Media.Color color)
        {
            return color.R | (color.G << 8) | (color.B << 16);
        }

        public static System.Windows.Media.Color TranslateWin32ColorToMediaColor(int win32Color)
        {
            return System.Windows.Media.Color.FromRgb((byte)(win32Color & 0xFF), (byte)((win32Color >> 8) & 0xFF), (byte)((win32Color >> 16) & 0xFF));
        }

        public static int TranslateDrawingColorToWin32Color(System.Drawing.Color color)
        {
            return color.R | (color.G << 8) | (color.B << 16);
        }

        public static System.Drawing.Color TranslateWin32ColorToDrawingColor(int win32Color)
        {
            return System.Drawing.Color.FromArgb(win32Color & 0xFF, (win32Color >> 8) & 0xFF, (win32Color >> 16) & 0xFF);
        }
    }
}
