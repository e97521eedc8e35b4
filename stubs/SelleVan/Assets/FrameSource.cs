// Stand-in for the asset library's FrameSource: a thumbnail frame kept in an image file; the images read are cached until ClearFrames.

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SelleVan.Assets.Interface
{
    public class FrameSource
    {
        private static readonly Dictionary<Uri, ImageSource> _cache = new Dictionary<Uri, ImageSource>();

        public FrameSource(Uri frameOnLocal)
        {
            FrameOnLocal = frameOnLocal;
        }

        /// <summary>
        /// Where the frame's image is.
        /// </summary>
        public Uri FrameOnLocal { get; private set; }

        /// <summary>
        /// Pixel width of the frame's image; 0 when it can't be read.
        /// </summary>
        public int Width
        {
            get
            {
                BitmapSource bitmap = FrameImage as BitmapSource;
                return bitmap != null ? bitmap.PixelWidth : 0;
            }
        }

        /// <summary>
        /// The frame's image; null when it can't be read.
        /// </summary>
        public ImageSource FrameImage
        {
            get
            {
                ImageSource image;
                if (!_cache.TryGetValue(FrameOnLocal, out image))
                {
                    try
                    {
                        image = new BitmapImage(FrameOnLocal);
                    }
                    catch (IOException)
                    {
                        image = null;
                    }
                    catch (NotSupportedException)
                    {
                        image = null;
                    }
                    _cache[FrameOnLocal] = image;
                }
                return image;
            }
        }

        /// <summary>
        /// Forgets the images read so far.
        /// </summary>
        public static void ClearFrames()
        {
            _cache.Clear();
        }
    }
}
