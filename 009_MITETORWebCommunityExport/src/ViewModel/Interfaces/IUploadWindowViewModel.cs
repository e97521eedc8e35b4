using System.Windows.Controls;
using System.Windows.Input;
using MITETOR.Utils.Client.Interface;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// The upload window: the upload, then its result.
    /// </summary>
    public interface IUploadWindowViewModel : IViewModel, INotifier
    {
        UserControl MainControl { get; set; }
        ICommand DidUploadCommand { get; }
    }
}
