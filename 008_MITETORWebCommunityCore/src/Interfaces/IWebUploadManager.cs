using System.Collections.Generic;
using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Uploads a file or a stream, with optional properties, to a community.
    /// </summary>
    public interface IWebUploadManager
    {
        void Upload(ICommunity community, ITransferStream stream, string filename);
        void Upload(ICommunity community, string filename);
        void Upload(ICommunity community, ITransferStream stream, string filename, IDictionary<UploadProperty, string> properties);
        void Upload(ICommunity community, string filename, IDictionary<UploadProperty, string> properties);
    }
}
