using System.Collections.Generic;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Lists the communities the web plug-in offers.
    /// </summary>
    public interface ICommunityProvider
    {
        IList<ICommunity> GetAllCommunities();
        IList<ICommunity> GetCommunitiesForUpload();
        IList<ICommunity> GetCommunitiesForDownload();
    }
}
