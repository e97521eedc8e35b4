/*
 * Reports one file's transfer outcome: its name, whether the transfer succeeded and a message.
 */
using System.Runtime.InteropServices;
using MITETOR.WebCommunity.Export.Interop.Interfaces;

namespace MITETOR.WebCommunity.Export.Interop.CoClasses
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3eb9cd9d-f05c-4479-a349-8ecc829e5f5d")]
    [ComVisible(true)]
    public class TransferResultItem : ITransferResultItem
    {
        public TransferResultItem(string fileName, bool transferSuccessful, string message)
        {
            FileName = fileName;
            TransferSuccessful = transferSuccessful;
            Message = message;
        }

        /// <summary>
        /// The setters are protected, so outside code can only read the values set by the
        /// constructor.
        /// </summary>
        public string FileName { get; protected set; }

        public bool TransferSuccessful { get; protected set; }

        public string Message { get; protected set; }
    }
}
