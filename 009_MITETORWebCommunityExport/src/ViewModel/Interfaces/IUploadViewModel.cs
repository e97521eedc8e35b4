/*
 * Contract for the upload view model: it holds the items and the general properties to send, and
 * exposes progress as item number of total, percentage sent, transfer rate and time left. It
 * extends both INotifier and IObserver.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MITETOR.Utils.Client.Interface;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// The upload of the items, with its progress.
    /// </summary>
    public interface IUploadViewModel : IViewModel, INotifier, IObserver
    {
        IList<IMediaItem> MediaItems { get; }
        /// <summary>
        /// Settable; CreateUploadWindowViewModel is the factory method that takes general
        /// properties of this same type.
        /// </summary>
        IDictionary<UploadProperty, string> GeneralProperties { get; set; }
        BitmapFrame Thumbnail { get; }
        long FileSize { get; }
        int CurrentItemNo { get; }
        int TotalItemCount { get; }
        string CommunityName { get; }
        string CurrentTitle { get; }
        double TransferRate { get; }
        int PercentageSent { get; set; }
        long TimeLeft { get; }
        ICommand CancelCommand { get; }
        /// <summary>
        /// Settable, unlike CancelCommand, so whoever creates the view model supplies this command.
        /// </summary>
        ICommand DoWhenDone { get; set; }
    }
}
