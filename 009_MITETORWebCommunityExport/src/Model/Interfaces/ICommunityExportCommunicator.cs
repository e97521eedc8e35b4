using System;
using System.Collections.Generic;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.Interop.Interfaces;

namespace MITETOR.WebCommunity.Export.Model.Interfaces
{
    /// <summary>
    /// Carries the export's notifications to the host as events, and the host's answers back.
    /// </summary>
    public interface ICommunityExportCommunicator : IObserver, INotifier
    {
        event Action DoAfterUpload;
        event Action DoBeforeUpload;
        event Action<IFileMediaItem[]> DoIfMediaItemsNeedTranscoding;
        event Action DoWhenDone;
        event Action<IUploadProgressInfo> DoWhenUploadProgressIsAvailable;

        void RegisterMediaItems(IList<IMediaItem> mediaItems);
        void UpdateTranscodedMediaItemsAndUpload();
        void CancelUpload();
    }
}
