using System.Collections.Generic;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Keeps the sign-in data of each community between sessions.
    /// </summary>
    public interface IWebAuthenticationPersistence
    {
        IList<string> Keys { get; }
        IDictionary<string, string> LoadAuthenticationData(string id);
        void StoreAuthenticationData(string id, IDictionary<string, string> data);
        IDictionary<string, string> DeleteAuthenticationData(string id);
    }
}
