using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// A signed-in community's screen: the items, their options, the user and the terms of use.
    /// </summary>
    public interface ICommunityPlaceholderViewModel : IViewModel
    {
        IPropertyViewModel PropertyViewModel { get; }
        ObservableCollection<IMediaItemViewModel> MediaItems { get; }
        UserControl PropertiesControl { get; }
        string CommunityName { get; }
        Cursor Cursor { get; set; }
        string CurrentUser { get; }
        string TermsOfUse { get; }
        ICommand ChangeUserCommand { get; }
        ICommand TermsOfUseCommand { get; }
    }
}
