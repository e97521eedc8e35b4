/*
 * Carries ready-made text for an upload progress display, from the destination line to the speed
 * and remaining-time labels. Each argument is stored unchanged, with no formatting applied.
 */
using System.Runtime.InteropServices;
using MITETOR.WebCommunity.Export.Interop.Interfaces;

namespace MITETOR.WebCommunity.Export.Interop.CoClasses
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("4599F7A1-16FD-47de-837E-04F5A413E7B4")]
    [ComVisible(true)]
    public class UploadProgressStrings : IUploadProgressStrings
    {
        /// <summary>
        /// This parameterless constructor, usable by COM clients, leaves every string null.
        /// </summary>
        public UploadProgressStrings()
        {
        }

        public UploadProgressStrings(string uploadingTo,
                                     string titleLabel,
                                     string itemXofNisUploading,
                                     string fileSize,
                                     string speed,
                                     string remainingTime)
        {
            UploadingTo = uploadingTo;
            TitleLabel = titleLabel;
            ItemXofNisUploading = itemXofNisUploading;
            FileSize = fileSize;
            Speed = speed;
            RemainingTime = remainingTime;
        }

        public string UploadingTo { get; set; }

        public string TitleLabel { get; set; }

        public string ItemXofNisUploading { get; set; }
        
        public string FileSize { get; set; }
        
        public string Speed { get; set; }
        
        public string RemainingTime { get; set; }
    }
}
