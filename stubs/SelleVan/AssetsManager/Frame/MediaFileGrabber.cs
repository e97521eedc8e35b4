// Stand-in for the asset library's MediaFileGrabber: grabs a frame of a media file as a picture of a given size.
// Without the media decoder only picture files can be read: their one frame is the picture itself; other files give no frame.

using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SelleVan.AssetsManager.Frame
{
    public class MediaFileGrabber : FrameGrabber
    {
        private readonly string _fileName;
        private int _width;
        private int _height;

        public MediaFileGrabber(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// A grabber over one stream of the file, up to <paramref name="stopPosition"/> (-1: to the end).
        /// </summary>
        public MediaFileGrabber(string fileName, int streamIndex, long stopPosition)
            : this(fileName)
        {
        }

        /// <summary>
        /// Only picture files have a frame here: the picture file itself.
        /// </summary>
        public override SelleVan.Assets.Interface.FrameSource GrabFrame(long position, System.Drawing.Size size)
        {
            if (Grab(position) == null)
            {
                return null;
            }
            return new SelleVan.Assets.Interface.FrameSource(new Uri(Path.GetFullPath(_fileName)));
        }

        public void Initialize(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public ImageSource Grab(long position)
        {
            if (string.IsNullOrEmpty(_fileName) || !File.Exists(_fileName))
            {
                return null;
            }
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(Path.GetFullPath(_fileName));
                if (_width > 0)
                {
                    image.DecodePixelWidth = _width;
                }
                else if (_height > 0)
                {
                    image.DecodePixelHeight = _height;
                }
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }
    }
}
