using System.Runtime.InteropServices;

namespace MITETOR.WebCommunity.Export.Interop.Interfaces
{
    /// <summary>
    /// The outcome of one file's upload.
    /// </summary>
    [Guid("7fdd288a-7cd6-4987-8bfb-2941006b3b3d")]
    [ComVisible(true)]
    public interface ITransferResultItem
    {
        string FileName { get; }
        bool TransferSuccessful { get; }
        string Message { get; }
    }
}
