/*
 * Shared size values for the preview layout. They are static fields rather than const, so any code
 * can change them at run time.
 */
namespace SelleVan.EditingUI
{
    public static class PreviewSizeConst
    {
        public static double PreviewExWidth = (double)32;

        public static double PreviewExHeight = (double)145;

        public static double PreviewRatio = 16.0 / 9;

        public static double DefaultRatio = 4.0 / 3;

        public static double RulerScale = 6;

        public static double RulerHeight = (double)16;
    }
}
