using System.Windows.Media.Imaging;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// A community in the export window's list.
    /// </summary>
    public interface IProviderViewModel : IViewModel
    {
        string Id { get; }
        string Name { get; }
        BitmapFrame Logo { get; }
    }
}
