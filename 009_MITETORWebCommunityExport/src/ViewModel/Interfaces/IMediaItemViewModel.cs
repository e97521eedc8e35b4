using System.Windows.Media.Imaging;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    public interface IMediaItemViewModel : IViewModel
    {
        string Title { get; set; }
        string Description { get; set; }
        BitmapFrame Thumbnail { get; }
    }
}
