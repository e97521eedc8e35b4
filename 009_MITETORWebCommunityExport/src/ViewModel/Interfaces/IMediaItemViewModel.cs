using System.Windows.Media.Imaging;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// One item to upload, with its title, description and thumbnail.
    /// </summary>
    public interface IMediaItemViewModel : IViewModel
    {
        string Title { get; set; }
        string Description { get; set; }
        BitmapFrame Thumbnail { get; }
    }
}
