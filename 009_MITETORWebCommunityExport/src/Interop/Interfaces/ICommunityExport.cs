using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace MITETOR.WebCommunity.Export.Interop.Interfaces
{
    /// <summary>
    /// What the host program calls: show the export for its files, answer transcoding requests,
    /// cancel, and read the results at the end.
    /// </summary>
    [Guid("7db72bd5-1acc-4210-b930-c457deef0580")]
    [ComVisible(true)]
    public interface ICommunityExport
    {
        Window Owner { get; set; }

        event Action CommunityExportDidClose;
        event Action UploadWillStart;
        event Action UploadDidFinish;
        event Action<IUploadProgressInfo> UploadProgressCallback;
        event Action<IFileMediaItem[]> MediaItemsNeedTranscoding;

        void Show(IFileMediaItem[] mediaItems);
        void ShowDialog(IFileMediaItem[] mediaItems);
        void Hide();
        bool Activate();
        void Close();
        void Cancel();
        void UpdateTranscodedMediaItemsAndUpload();
        ITransferResultItem[] ObtainTransferResults();
    }
}
