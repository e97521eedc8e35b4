using System.Runtime.InteropServices;

namespace MITETOR.WebCommunity.Export.Interop.Interfaces
{
    /// <summary>
    /// The upload progress handed to the host: its values and its texts.
    /// </summary>
    [Guid("096c2ee8-0ae5-41ff-a5f7-d3e1d1b1af01")]
    [ComVisible(true)]
    public interface IUploadProgressInfo
    {
        IUploadProgressRawData RawData { get; set; }
        IUploadProgressStrings Strings { get; set; }
    }
}
