/*
 * Turns the web plugin's provider ids into community objects for a requested usage type. Each
 * public getter passes a usage type to one shared loader. The loader fetches ids through the
 * overridable GetProviderList. For each id it then selects that provider on the pooled web
 * instance, reads its auth type, builds an authentication manager, and fills display text from
 * string resources and limits from the info provider. Both the pooled instance and the info
 * provider keep a current selection, so each must be pointed at the id before it is read. A failed
 * id fetch yields an empty list, and a provider that fails is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using MITETORWebDSPluginLib;
using MITETOR.WebCommunity.Core.Extensions;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    public class CommunityProvider : ICommunityProvider
    {
        private IWebInstancePool WebInstancePool { get; set; }
        private INMCoFoundationConverter NMCoFoundationConverter { get; set; }
        private ICoreFactory CoreFactory { get; set; }
        private IWebCommunityInfoProvider WebCommunityInfoProvider { get; set; }
        private ICommunityLogoProvider CommunityLogoProvider { get; set; }

        public CommunityProvider(
            IWebInstancePool webInstancePool,
            ICommunityLogoProvider communityLogoProvider, 
            ICoreFactory coreFactory,
            INMCoFoundationConverter nmcfConverter,
            IWebCommunityInfoProvider webCommunityInfoProvider)
        {
            NMCoFoundationConverter = nmcfConverter;
            WebInstancePool = webInstancePool;
            CommunityLogoProvider = communityLogoProvider;
            CoreFactory = coreFactory;
            WebCommunityInfoProvider = webCommunityInfoProvider;
        }

        public IList<ICommunity> GetAllCommunities()
        {
            return LoadCommunitiesFromWebDSPlugin(MITETORUsageType.MITETORUsageType_Any);
        }

        public IList<ICommunity> GetCommunitiesForUpload()
        {
            return LoadCommunitiesFromWebDSPlugin(MITETORUsageType.MITETORUsageType_Upload);
        }

        public IList<ICommunity> GetCommunitiesForDownload()
        {
            return LoadCommunitiesFromWebDSPlugin(MITETORUsageType.MITETORUsageType_Download);
        }

        // ReSharper disable once CyclomaticComplexity
        private IList<ICommunity> LoadCommunitiesFromWebDSPlugin(MITETORUsageType usageType)
        {
            // Both start empty, so a failed id fetch leaves Count at zero and the method returns
            // an empty list instead of throwing.
            IList<ICommunity> communities = new List<ICommunity>();
            IList<string> providerList = new List<string>();
            // Every exception type is swallowed here, unlike the per-provider step, which catches
            // only ExternalException.
            try
            {
                providerList = GetProviderList(usageType);
            }
            catch (Exception)
            {}

            if (providerList.Count == 0)
            {
                return communities;
            }

            // Providers are built one after another against the shared web instance, and a
            // provider that fails becomes null.
            communities = providerList.Select(item => CommunityForProvider(item, usageType)).ToList();

            // Nulls are removed, so three ids with one failing provider give a list of two
            // communities.
            return communities.Where(item => item != null).ToList();
        }

        /// <summary>
        /// Virtual so that a subclass can supply ids without asking the plugin.
        /// </summary>
        protected virtual IList<string> GetProviderList(MITETORUsageType usageType)
        {
            return NMCoFoundationConverter.StringEnumeratorToStringList(
                WebInstancePool.MITETORWeb.EnumProviderIds(usageType));
        }

        private ICommunity CommunityForProvider(string provider, MITETORUsageType usageType)
        {
            try
            {

                // This must come before the AuthType and AccessTokenParameterName reads, which
                // return values for whichever provider is currently set.
                WebInstancePool.MITETORWeb.SetProviderSafely(provider);

                // The plugin enum's name has every "AuthType" substring removed and is then parsed
                // by name into AuthType. A name with no match throws ArgumentException, which the
                // ExternalException handler does not catch.
                var authType = (AuthType) Enum.Parse(typeof(AuthType),
                    WebInstancePool.MITETORWeb.AuthType.ToString().Replace("AuthType", ""));
                IWebAuthentication authManager = CoreFactory.CreateWebAuthentication(provider, authType);

                // Resource keys come from the upper-cased id, so id "abc" reads
                // IDS_ABC_FRIENDLYNAME. The support flags mirror the requested usage type, and Any
                // sets both.
                var community = new Community(provider)
                    {
                        FriendlyName = StringResources.Strings.LoadString("IDS_" + provider.ToUpperInvariant() + "_FRIENDLYNAME"), 
                        HomePage = new Uri("http://" + provider.ToLower() + ".com"), 
                        Logo = CommunityLogoProvider.GetLogoForCommunity(provider),
                        CredentialType = StringResources.Strings.LoadString("IDS_" + provider.ToUpperInvariant() + "_CREDENTIALTYPE"), 
                        IsUploadSupported = usageType == MITETORUsageType.MITETORUsageType_Upload || usageType == MITETORUsageType.MITETORUsageType_Any,
                        IsDownloadSupported = usageType == MITETORUsageType.MITETORUsageType_Download || usageType == MITETORUsageType.MITETORUsageType_Any,
                        AuthenticationManager = authManager,
                        Benefits = StringResources.Strings.LoadString("IDS_" + provider.ToUpperInvariant() + "_BENEFITS"),
                        AccessTokenParameterName=WebInstancePool.MITETORWeb.AccessTokenParameterName
                    };

                FillWithMITETORWebInfoData(community);

                return community;
            }
            catch (ExternalException) 
            {
                return null;
            }
        }

        private void FillWithMITETORWebInfoData(Community community)
        {
            // Selects the community first, because the properties read below report on the
            // currently set community.
            WebCommunityInfoProvider.SetCommunity(community.Id);

            // Categories always starts as a new empty dictionary; nothing here fills it.
            community.Categories = new Dictionary<string, string>();

            community.AcceptedMediaTypes = WebCommunityInfoProvider.AcceptedMediaTypes;
            community.MaxAllowedSize = WebCommunityInfoProvider.MaxAllowedSize;
            community.MaxAllowedDuration = WebCommunityInfoProvider.MaxAllowedDuration;
            community.CreateAccount = WebCommunityInfoProvider.CreateAccountURL;
            community.TermsOfService = WebCommunityInfoProvider.TermsOfUseURL;
        }
    }
}
