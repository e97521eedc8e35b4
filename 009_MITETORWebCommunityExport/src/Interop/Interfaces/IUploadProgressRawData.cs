/*
 * The numeric side of one progress report for COM hosts, alongside the formatted texts in
 * IUploadProgressStrings. It covers the item position and count, percentage sent, time left and
 * transfer rate.
 */
using System.Runtime.InteropServices;

namespace MITETOR.WebCommunity.Export.Interop.Interfaces
{
    /// <summary>
    /// The values of the upload progress.
    /// </summary>
    [Guid("ac04def9-6487-462e-963c-c999211ef47a")]
    [ComVisible(true)]
    public interface IUploadProgressRawData
    {
        int CurrentItemNo { get; set; }
        string CurrentTitle { get; set; }
        int PercentageSent { get; set; }
        string CommunityName { get; set; }
        long TimeLeft { get; set; }
        int TotalItemCount { get; set; }
        double TransferRate { get; set; }
    }
}
