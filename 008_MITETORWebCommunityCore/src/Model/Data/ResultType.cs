namespace MITETOR.WebCommunity.Core.Model.Data
{
    /// <summary>
    /// The state a media item has reached. The screens, the upload and the results name some
    /// states differently, so those names share one value: an item that passed validation is
    /// Unchecked, Ready, UploadActive and UPLOAD alike; an uploaded one is FinishedTransfer and
    /// DONE.
    /// </summary>
    public enum ResultType
    {
        NotStarted = 0,

        Unchecked = 1,
        Ready = Unchecked,
        UploadActive = Unchecked,
        UPLOAD = Unchecked,

        WrongMimeType = 2,
        UNSUPPORTED_FORMAT = WrongMimeType,

        FileSizeTooLarge = 3,
        TOO_BIG = FileSizeTooLarge,

        DurationTooLong = 4,

        TranscodingFailed = 5,
        FAILED_CONVERT = TranscodingFailed,

        FinishedTransfer = 6,
        DONE = FinishedTransfer,

        WTS_ERROR = 7,
        UPLOAD_UNKNOWN_ERROR = 8,
        UPLOAD_CANCLED_BY_USER = 9
    }
}
