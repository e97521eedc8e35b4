/*
 * Builds the community, authentication, update, upload and info services, and hands each one the
 * single web instance pool that the constructor chose. When the static test switch is set before
 * construction, the constructor takes the pool from TestFakeWebInstancePool and
 * CreateCommunityProvider returns the fake provider. Login objects get credential persistence only
 * if the lazily created static credential manager initialised without throwing.
 */
using MITETOR.WebCommunity.Core.Interfaces;
using MITETORCredentialStorageLib;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Core.Model.Web;
using System;
using MITETOR.Utils.Client.Tools;

namespace MITETOR.WebCommunity.Core.Model
{
    public class CoreFactory : ICoreFactory
    {
        /// <summary>
        /// Read both in the constructor and in CreateCommunityProvider. Changing it after a factory
        /// exists leaves that factory's pool as it is but switches which provider type it builds.
        /// </summary>
        public static bool TestFakeCommunityProvider { get; set; }
        /// <summary>
        /// Whatever this holds when a factory is constructed with the switch on, including null,
        /// becomes that factory's pool.
        /// </summary>
        public static IWebInstancePool TestFakeWebInstancePool { get; set; }
        
        /// <summary>
        /// Static, so every factory instance shares one manager once it has initialised.
        /// </summary>
        private static MITETORCredentialManager _credentialManager;
        private MITETORCredentialManager CredentialManager
        {
            get
            {
                // A failed Init leaves the field null, so the next access tries again with a new
                // instance. Callers must therefore handle a null result.
                if (_credentialManager == null)
                {
                    _credentialManager = new MITETORCredentialManagerClass();
                    try
                    {
                        _credentialManager.Init("webcommunity.bin", true);
                    }
                    catch (Exception)
                    {
                        _credentialManager = null;
                    }
                }
                return _credentialManager;
            }
        }

        /// <summary>
        /// The same resource path is given to every logo provider this factory creates.
        /// </summary>
        private readonly string ResourcesFile = "/ValbeNix.Core;component/Resources/Export.xaml";

        public CoreFactory()
        {
            if (!TestFakeCommunityProvider)
                WebInstancePool = new WebInstancePool();
            else
                WebInstancePool = TestFakeWebInstancePool;
        }

        public IWebInstancePool WebInstancePool { get; private set; }

        public ICommunityProvider CreateCommunityProvider()
        {
            // Both branches take the same arguments. Each call builds a new logo provider and a
            // new info provider.
            if (!TestFakeCommunityProvider)
                return new CommunityProvider(WebInstancePool, new CommunityLogoProvider(ResourcesFile), this, new NMCoFoundationConverter(), CreateWebCommunityInfoProvider());
            else
                return new FakeCommunityProvider(WebInstancePool, new CommunityLogoProvider(ResourcesFile), this, new NMCoFoundationConverter(), CreateWebCommunityInfoProvider());

        }

        public IWebAuthentication CreateWebAuthentication(string communityId, AuthType authType)
        {
            // Any AuthType value other than the three handled here yields null.
            if (authType == AuthType.Login)
            {
                return CreateWebLogin(communityId);
            }
            else if (authType == AuthType.Authorization || authType == AuthType.Authorization2)
            {
                // Both authorization kinds go to one class, which receives authType unchanged.
                return CreateWebAuthorization(communityId, authType);
            }
            else return null;
        }

        public IWebUpdateManager CreateWebUpdateManager()
        {
            return new WebUpdateManager(WebInstancePool);
        }

        public IWebUploadManager CreateWebUploadManager()
        {
            return new WebUploadManager(WebInstancePool);
        }

        public IWebCommunityInfoProvider CreateWebCommunityInfoProvider()
        {
            return new WebCommunityInfoProvider(WebInstancePool, new NMCoFoundationConverter());
        }
        #region Private Methods

        private IWebAuthentication CreateWebLogin(string communityId)
        {
            // These field names are passed to the persistence object together with the credential
            // manager.
            var fieldNames = new string[] { "username", "password" };
            var loginManager = new WebLogin(communityId, WebInstancePool);

            // Reading the property here triggers the lazy initialisation. Without a manager, the
            // login is returned with no persistence set.
            if (CredentialManager != null)
            {
                loginManager.LoginPersistence = new WebAuthenticationPersistence(CredentialManager, fieldNames);
            }
            return loginManager;
        }

        private IWebAuthentication CreateWebAuthorization(string communityId, AuthType authType)
        {
            return new WebAuthorization(communityId, WebInstancePool, authType);
        }
        #endregion Private Methods
    }
}
