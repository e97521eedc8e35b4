/*
 * Turns a GDI+ bitmap into a frozen WPF image by writing it to memory as PNG and decoding it back.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Converts GDI+ bitmaps for WPF.
    /// </summary>
    public static class BitmapUtils
    {
        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the image stays usable after
                // the stream is disposed; Freeze lets other threads read it.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
