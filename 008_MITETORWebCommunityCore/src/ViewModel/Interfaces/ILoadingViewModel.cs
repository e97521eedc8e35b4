using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Core.ViewModel.Interfaces
{
    /// <summary>
    /// The message shown while a screen loads.
    /// </summary>
    public interface ILoadingViewModel : IViewModel
    {
        string Message { get; set; }
    }
}
