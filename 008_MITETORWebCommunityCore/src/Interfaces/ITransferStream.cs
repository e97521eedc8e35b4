using System;
using MITETOR.WebCommunity.Core.Model;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// The stream of one media item being uploaded; it reports its progress and stops when
    /// CanDoTransfer says no.
    /// </summary>
    public interface ITransferStream
    {
        string StreamName { get; set; }
        IMediaItem MediaItem { get; }
        Func<object, bool> CanDoTransfer { get; set; }
        event Action OnTransferStarted;
        event EventHandler<TransferEventArgs> OnTransferProgress;
    }
}
