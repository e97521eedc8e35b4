using System.Windows.Input;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// The dialog that performs the web plug-in's required update.
    /// </summary>
    public interface IUpdateViewModel : IViewModel
    {
        bool DidUpdate { get; set; }
        string Message { get; }
        ICommand UpdateCommand { get; }
    }
}
