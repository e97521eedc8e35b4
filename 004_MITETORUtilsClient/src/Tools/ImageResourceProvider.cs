/*
 * Looks up bitmap images in the XAML resource dictionary that the base class loads. Names are
 * lowercased first, so matching keys must be stored in lowercase. A missing key or a value that is
 * not a bitmap yields null.
 */
namespace MITETOR.Utils.Client.Tools
{
    using System;
    using MITETOR.Utils.Client.Interface;
    using System.Windows;
    using System.Windows.Media.Imaging;

    public class ImageResourceProvider : ResourceProviderBase, IImageResourceProvider
    {
        public ImageResourceProvider(string resourceUri) : base(resourceUri) { }
        public BitmapFrame GetImageWithName(string imageResourceName)
        {
            return ValueForResourceKey(imageResourceName.ToLowerInvariant()) as BitmapFrame;
        }
    }
}
