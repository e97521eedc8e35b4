using System.Windows.Input;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    public interface IUpdateViewModel : IViewModel
    {
        bool DidUpdate { get; set; }
        string Message { get; }
        ICommand UpdateCommand { get; }
    }
}
