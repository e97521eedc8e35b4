/*
 * A view model exposing a settable message text. This auto-property raises no change notification
 * when set.
 */
using MITETOR.WebCommunity.Core.ViewModel.Interfaces;
using MITETOR.Utils.Client.Abstract;

namespace MITETOR.WebCommunity.Core.ViewModel
{
    public class LoadingViewModel : ViewModelBase, ILoadingViewModel
    {
        public string Message { get; set; }
    }
}
