using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Builds the community services; all of them share one web instance pool.
    /// </summary>
    public interface ICoreFactory
    {
        IWebInstancePool WebInstancePool { get; }
        ICommunityProvider CreateCommunityProvider();
        IWebAuthentication CreateWebAuthentication(string communityId, AuthType authType);
        IWebUpdateManager CreateWebUpdateManager();
        IWebUploadManager CreateWebUploadManager();
        IWebCommunityInfoProvider CreateWebCommunityInfoProvider();
    }
}
