using MITETOR.StringResources;

// Beside ResultType, so every user of the enum finds the extension.
namespace MITETOR.WebCommunity.Core.Model.Data
{
    public static class ResultTypeExtensions
    {
        /// <summary>
        /// The reason in words for a result; the arguments fill the text's placeholders, e.g. the
        /// MIME type of an unsupported file.
        /// </summary>
        public static string GetLocalizableDescription(this ResultType result, params object[] args)
        {
            string key;
            switch (result)
            {
                case ResultType.NotStarted: key = "IDS_RESULT_NOTSTARTED"; break;
                case ResultType.Ready: key = "IDS_RESULT_READY"; break;
                case ResultType.WrongMimeType:
                    key = args != null && args.Length > 0 && args[0] != null ? "IDS_RESULT_UNSUPPORTEDFORMAT" : "IDS_RESULT_WRONGMIMETYPE";
                    break;
                case ResultType.FileSizeTooLarge: key = "IDS_RESULT_FILESIZETOOLARGE"; break;
                case ResultType.DurationTooLong: key = "IDS_RESULT_DURATIONTOOLONG"; break;
                case ResultType.TranscodingFailed: key = "IDS_RESULT_TRANSCODINGFAILED"; break;
                case ResultType.FinishedTransfer: key = "IDS_RESULT_FINISHEDTRANSFER"; break;
                case ResultType.WTS_ERROR: key = "IDS_RESULT_SERVERERROR"; break;
                case ResultType.UPLOAD_CANCLED_BY_USER: key = "IDS_RESULT_CANCELLED"; break;
                default: key = "IDS_RESULT_UNKNOWNERROR"; break;
            }
            return string.Format(Strings.LoadString(key), args ?? new object[0]);
        }
    }
}
