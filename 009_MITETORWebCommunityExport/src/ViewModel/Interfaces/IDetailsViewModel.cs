using System.Collections.ObjectModel;
using System.Windows.Input;
using MITETOR.Utils.Client.Interface;
using MITETOR.WebCommunity.Core.Interfaces;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// The list of the items' results and why an item was refused.
    /// </summary>
    public interface IDetailsViewModel : IViewModel
    {
        ObservableCollection<IMediaItemResult> MediaItemResults { get; }
        string Message { get; set; }
        ICommand CloseCommand { get; }
    }
}
