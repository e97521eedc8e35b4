using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// A file that could not be added, with the reason, as listed by FailedMessagesDlg.
    /// </summary>
    public class ErrorInfo
    {
        public ErrorInfo(string fileName, string message, AssetAddErrCode errorCode)
        {
            FileName = fileName;
            Message = message;
            ErrorCode = errorCode;
        }

        public string FileName { get; private set; }

        public string Message { get; private set; }

        public AssetAddErrCode ErrorCode { get; private set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Message) ? FileName : FileName + ": " + Message;
        }
    }
}
