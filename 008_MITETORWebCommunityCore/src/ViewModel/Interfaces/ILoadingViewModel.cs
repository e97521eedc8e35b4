using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Core.ViewModel.Interfaces
{
    public interface ILoadingViewModel : IViewModel
    {
        string Message { get; set; }
    }
}
