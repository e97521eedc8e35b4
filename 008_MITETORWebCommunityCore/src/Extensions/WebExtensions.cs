using MITETORWebDSPluginLib;

namespace MITETOR.WebCommunity.Core.Extensions
{
    public static class WebExtensions
    {
        /// <summary>
        /// Points the web plug-in at the community, switching only when another one is current.
        /// </summary>
        public static void SetProviderSafely(this INOSWeb web, string communityId)
        {
            if (web.Provider != communityId)
            {
                web.Provider = communityId;
            }
        }
    }
}
