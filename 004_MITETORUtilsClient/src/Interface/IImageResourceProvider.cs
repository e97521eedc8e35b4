/*
 * Contract for fetching a bitmap image by its resource name.
 */
namespace MITETOR.Utils.Client.Interface
{
    using System.Windows;
    using System.Windows.Media.Imaging;

    public interface IImageResourceProvider
    {
        BitmapFrame GetImageWithName(string imageResourceName);
    }
}
