/*
 * Bundles the numeric progress values with their display strings in one object; CommunityExport
 * passes IUploadProgressInfo values to its UploadProgressCallback subscribers.
 */
using System.Runtime.InteropServices;
using MITETOR.WebCommunity.Export.Interop.Interfaces;


namespace MITETOR.WebCommunity.Export.Interop.CoClasses
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("41F72A82-5130-432c-86AC-5949380FB95D")]
    [ComVisible(true)]
    public class UploadProgressInfo : IUploadProgressInfo
    {
        /// <summary>
        /// Leaves both parts null until they are set.
        /// </summary>
        public UploadProgressInfo()
        {
        }

        public UploadProgressInfo(IUploadProgressRawData rawData,
                                  IUploadProgressStrings strings)
        {
            RawData = rawData;
            Strings = strings;
        }

        public IUploadProgressRawData RawData { get; set; }

        public IUploadProgressStrings Strings { get; set; }
    }
}
