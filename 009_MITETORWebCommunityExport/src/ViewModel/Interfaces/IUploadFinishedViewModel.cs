/*
 * Contract for the upload-finished screen: a header and message, two counts (uploaded and total)
 * and a thumbnail, with commands to close, tell a friend, view online and show details. Only
 * CommunityName can be set.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// The screen shown when the upload has finished.
    /// </summary>
    public interface IUploadFinishedViewModel : IViewModel
    {
        string CommunityName { get; set; }
        string UploadHeader { get; }
        string UploadMessage { get; }
        int TotalUploaded { get; }
        int TotalItemCount { get; }
        Visibility DetailsVisibility { get; }
        BitmapFrame Thumbnail { get; }
        ICommand CloseCommand { get; }
        ICommand TellAFriendCommand { get; }
        ICommand ViewOnlineCommand { get; }
        ICommand ShowDetailsCommand { get; }
    }
}
