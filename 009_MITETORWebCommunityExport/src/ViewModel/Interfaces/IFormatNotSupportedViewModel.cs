using System.Windows.Media.Imaging;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// The screen for an item whose format the community does not take.
    /// </summary>
    public interface IFormatNotSupportedViewModel : IViewModel
    {
        BitmapFrame Thumbnail { get; }
        string Title { get; set; }
        string Format { get; }
    }
}
