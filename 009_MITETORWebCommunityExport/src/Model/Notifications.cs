/*
 * Names of the notifications posted and observed through the shared notification center during an
 * export. A notification reaches its observers only when both sides use the same string, so these
 * fields keep the names in one place.
 */
namespace MITETOR.WebCommunity.Export.Model
{
    public static class Notifications
    {
        public static readonly string UploadWillStart = "MITETOR.WebCommunity.Export.UploadWillStartNotification";
        public static readonly string UploadDidFinish = "MITETOR.WebCommunity.Export.UploadDidFinishNotification";
        public static readonly string DialogDidClose = "MITETOR.WebCommunity.Export.DialogDidCloseNotification";
        public static readonly string UploadProgessUpdated = "MITETOR.WebCommunity.Export.UploadProgessUpdatedNotification";
        public static readonly string MediaItemsNeedTranscoding = "MITETOR.WebCommunity.Export.MediaItemsNeedTranscodingNotification";
        public static readonly string TranscodingDone = "MITETOR.WebCommunity.Export.TranscodingDoneNotification";
        public static readonly string CancelRequestReceived = "MITETOR.WebCommunity.Export.CancelRequestReceivedNotification";
    }
}
