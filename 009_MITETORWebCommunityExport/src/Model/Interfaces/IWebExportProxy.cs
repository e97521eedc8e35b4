using MITETOR.WebCommunity.Core.Interfaces;

// Declared in the export's root namespace, where the proxy and the view models that use it all
// find it.
namespace MITETOR.WebCommunity.Export
{
    /// <summary>
    /// The communities that take uploads, the current one, and the upload manager.
    /// </summary>
    public interface IWebExportProxy : IWebProxy
    {
        IWebUploadManager UploadManager { get; }
    }
}
