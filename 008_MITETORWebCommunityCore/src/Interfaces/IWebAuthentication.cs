using System.Collections.Generic;
using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Signs in to one community and out again. Failures are raised as ApplicationException.
    /// </summary>
    public interface IWebAuthentication
    {
        AuthType AuthenticationType { get; }
        bool IsAuthenticated { get; }
        string AuthenticatedAs { get; }
        IDictionary<string, string> StartAuthentication(IDictionary<string, string> data);
        void CommitAuthentication(string url = null, string title = null);
        void CloseAuthentication();
    }
}
