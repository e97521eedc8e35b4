/*
 * Contract for the export window's view model: a list of provider view models, a UserControl that
 * holds the current community's screen, the selected provider as an int, and commands for close,
 * upload, details, login and logout. It also extends INotifier.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MITETOR.Utils.Client.Interface;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// The export window: the communities, the current one's screen, upload and details.
    /// </summary>
    public interface IMainExportViewModel : IViewModel, INotifier
    {
        /// <summary>
        /// Settable, and CreateMainExportViewModel in IViewModelFactory takes it as its last
        /// argument.
        /// </summary>
        bool HideUploadWindowWhenOpened { get; set; }
        ObservableCollection<IProviderViewModel> Providers { get; }
        UserControl MainControl { get; }
        string CommunityName { get; }
        int SelectedProvider { get; set; }
        Cursor Cursor { get; set; }
        Visibility DetailsVisibility { get; }
        bool IsUploadEnabled { get; set; }
        ICommand CloseCommand { get; }
        ICommand UploadCommand { get; }
        ICommand ShowDetailsCommand { get; }
        ICommand DidLoginCommand { get; }
        ICommand DidLogoutCommand { get; }
    }
}
