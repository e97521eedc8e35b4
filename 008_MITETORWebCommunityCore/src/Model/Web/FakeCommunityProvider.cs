/*
 * Reuses all of the base class's community building but replaces the plugin id lookup with a fixed
 * in-memory list of one id. Building each community still calls the pooled web instance.
 */
using System.Collections.Generic;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    public class FakeCommunityProvider : CommunityProvider
    {
        /// <summary>
        /// The same list instance is returned for every usage type, so changes a caller makes to it
        /// persist.
        /// </summary>
        private List<string> fakeProviders = new List<string>();
        public FakeCommunityProvider(
            IWebInstancePool webInstancePool,
            ICommunityLogoProvider communityLogoProvider, 
            ICoreFactory coreFactory,
            INMCoFoundationConverter nmcfConverter,
            IWebCommunityInfoProvider webCommunityInfoProvider) 
            : base(webInstancePool,
                communityLogoProvider,
                coreFactory,
                nmcfConverter,
                webCommunityInfoProvider)
        {
            fakeProviders.Add("kwick");
        }

        /// <summary>
        /// Ignores the usage type, so upload, download and any all see the same id.
        /// </summary>
        protected override IList<string> GetProviderList(MITETORWebDSPluginLib.MITETORUsageType usageType)
        {
            return fakeProviders;
        }
    }
}
