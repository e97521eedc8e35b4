using System.Windows.Media.Imaging;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    public interface IFormatNotSupportedViewModel : IViewModel
    {
        BitmapFrame Thumbnail { get; }
        string Title { get; set; }
        string Format { get; }
    }
}
