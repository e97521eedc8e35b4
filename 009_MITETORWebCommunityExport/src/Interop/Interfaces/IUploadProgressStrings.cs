/*
 * The ready-to-show texts of one progress report, paired with IUploadProgressRawData inside
 * IUploadProgressInfo. Every member is a settable string, so the host shows them as they are.
 */
using System.Runtime.InteropServices;

namespace MITETOR.WebCommunity.Export.Interop.Interfaces
{
    /// <summary>
    /// The upload progress as texts to show.
    /// </summary>
    [Guid("c02259ff-e3c5-4a58-8ab7-5f28ad1ba6a2")]
    [ComVisible(true)]
    public interface IUploadProgressStrings
    {
        string UploadingTo { get; set; }
        string TitleLabel { get; set; }
        string ItemXofNisUploading { get; set; }
        string FileSize { get; set; }
        string Speed { get; set; }
        string RemainingTime { get; set; }
    }
}
