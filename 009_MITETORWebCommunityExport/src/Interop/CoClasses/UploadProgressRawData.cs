/*
 * Holds the numeric state of an upload in progress: which item out of how many is being sent, its
 * title, the percentage sent, the target community name, the time left and the transfer rate.
 */
using System.Runtime.InteropServices;
using MITETOR.WebCommunity.Export.Interop.Interfaces;

namespace MITETOR.WebCommunity.Export.Interop.CoClasses
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B5328302-2AC6-4e17-92C6-AE7EE9C8A864")]
    [ComVisible(true)]
    public class UploadProgressRawData : IUploadProgressRawData
    {
        public UploadProgressRawData()
        {
        }

        /// <summary>
        /// The currentTile argument fills CurrentTitle. The parameterless constructor leaves the
        /// numbers at zero and the strings null.
        /// </summary>
        public UploadProgressRawData(int currentItemNo,
                                     string currentTile,
                                     int percentageSent,
                                     string communityName,
                                     long timeLeft,
                                     int totalItemCount,
                                     double transferRate)
        {
            CurrentItemNo = currentItemNo;
            CurrentTitle = currentTile;
            PercentageSent = percentageSent;
            CommunityName = communityName;
            // Values are stored exactly as given; no unit conversion or range check happens here.
            TimeLeft = timeLeft;
            TotalItemCount = totalItemCount;
            TransferRate = transferRate;
        }

        public int CurrentItemNo { get; set; } 

        public string CurrentTitle { get; set; } 

        public int PercentageSent { get; set; } 

        public string CommunityName { get; set; } 

        public long TimeLeft { get; set; }

        public int TotalItemCount { get; set; } 

        public double TransferRate { get; set; }
    }
}
