/*
 * Logs a user into a community through the per-thread web object and keeps the credentials in
 * memory fields and, when LoginPersistence is set, in a store keyed by community id.
 * IsAuthenticated is more than a check: if the web object reports no login, it retries with cached
 * credentials and then stored ones, each time through StartAuthentication. A successful
 * StartAuthentication refreshes the cache and the store, and CloseAuthentication logs out and
 * erases both. Web failures come back as ApplicationException with "Login failed." or "Logout
 * failed.".
 */
using MITETOR.WebCommunity.Core.Extensions;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETORWebDSPluginLib;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    public class WebLogin : IWebAuthentication
    {
        #region private Fields

        private string _cachedUsername;
        private string _cachedPassword;
        /// <summary>
        /// Last user name read from the web object by AuthenticatedAs; if a later read fails, the
        /// earlier value is kept.
        /// </summary>
        private string _authenticatedAs;

        #endregion

        #region Constructor

        public WebLogin(string communityId, IWebInstancePool webInstancePool)
        {
            WebInstancePool = webInstancePool;
            CommunityId = communityId;
            // Always Login for this class; the setter is private and nothing else here changes it.
            AuthenticationType = AuthType.Login;
        }

        #endregion

        #region Properties

        private string CommunityId { get; set; }

        private IWebInstancePool WebInstancePool { get; set; }

        #endregion

        public IWebAuthenticationPersistence LoginPersistence { get; set; }

        public AuthType AuthenticationType { get; private set; }

        public bool IsAuthenticated
        {
            get
            {
                try
                {
                    // The provider is set before LoggedIn is read, because both views are the same
                    // per-thread object.
                    this.WebInstancePool.MITETORWeb.SetProviderSafely(CommunityId);
                    var login = this.WebInstancePool.MITETORWebLogin.LoggedIn;
                    if (!login)
                    {
                        // Cached credentials are tried first; the store is tried only when the
                        // cache attempt also fails, and its result is returned as is.
                        login = LoginWithCachedData();
                    }

                    if (LoginPersistence != null && !login)
                    {
                        return LoginWithPersistentData();
                    }

                    return login;
                }
                catch (Exception)
                {
                    // Any exception, including one raised during a retry login, is reported as not
                    // authenticated.
                    return false;
                }
            }
        }

        public string AuthenticatedAs
        {
            get
            {
                // A non-empty cache skips both lookups, so after a successful login the name given
                // to StartAuthentication is returned. Otherwise the name comes from the store, and
                // after that from the web object.
                if (String.IsNullOrEmpty(_cachedUsername))
                {
                    CachePersistentData();
                }

                if (String.IsNullOrEmpty(_cachedUsername))
                {
                    try
                    {
                        this.WebInstancePool.MITETORWeb.SetProviderSafely(CommunityId);
                        _authenticatedAs = this.WebInstancePool.MITETORWebLogin.UserName;
                    }
                    catch (ExternalException)
                    {
                    }

                    // If the web read threw, the previous _authenticatedAs value, possibly null,
                    // becomes the cached name.
                    _cachedUsername = _authenticatedAs;
                }

                return _cachedUsername;
            }
        }

        public IDictionary<string, string> StartAuthentication(IDictionary<string, string> data)
        {
            try
            {
                var web = this.WebInstancePool.MITETORWeb;
                var webLogin = this.WebInstancePool.MITETORWebLogin;

                web.SetProviderSafely(CommunityId);
                // data must contain "username" and "password"; a missing key throws
                // KeyNotFoundException, which the catch below does not convert.
                web.Property["login"] = data["username"];
                web.Property["password"] = data["password"];

                if (!webLogin.Login())
                {
                    // This ApplicationException is not an ExternalException, so it passes through
                    // the catch unchanged.
                    throw new ApplicationException("Login failed.");
                }

                // The cache is filled before persisting, so an exception from the store still
                // leaves the in-memory credentials set.
                CacheLoginData(data);
                if (LoginPersistence != null)
                {
                    PersistLoginData(data);
                }

                // On success the result is always an empty dictionary.
                return new Dictionary<string, string>();
            }
            catch (ExternalException ex)
            {
                throw new ApplicationException("Login failed.", ex);
            }
        }

        /// <summary>
        /// Body is empty: for this class the whole login happens in StartAuthentication.
        /// </summary>
        public void CommitAuthentication(string url = null, string title = null)
        {
        }

        public void CloseAuthentication()
        {
            try
            {
                var web = this.WebInstancePool.MITETORWeb;
                var webLogin = this.WebInstancePool.MITETORWebLogin;

                web.SetProviderSafely(CommunityId);

                if (!webLogin.Logout())
                {
                    throw new ApplicationException("Logout failed.");
                }

                // Cache and store are cleared only after Logout returns true; a failed logout
                // leaves both intact.
                ClearCachedLoginData();

                if (LoginPersistence != null)
                {
                    DeletePersistentLoginData();
                }
            }
            catch (ExternalException ex)
            {
                throw new ApplicationException("Logout failed.", ex);
            }
        }

        /// <summary>
        /// Fills both cache fields from the store; stored data without either key makes the indexer
        /// throw.
        /// </summary>
        private void CachePersistentData()
        {
            if (LoginPersistence != null)
            {
                var data = LoginPersistence.LoadAuthenticationData(CommunityId);
                if (data != null)
                {
                    _cachedUsername = data["username"];
                    _cachedPassword = data["password"];
                }
            }
        }

        private bool LoginWithPersistentData()
        {
            // Reads the store again instead of using the cache; success here also writes the same
            // data back through PersistLoginData.
            var persistentData = LoginPersistence.LoadAuthenticationData(CommunityId);

            if (persistentData != null)
            {
                try
                {
                    StartAuthentication(persistentData);
                    return true;
                }
                catch (ApplicationException)
                {
                }
            }

            return false;
        }

        private bool LoginWithCachedData()
        {
            var data = new Dictionary<string, string>();

            // Both fields must be non-empty; after CloseAuthentication sets them to String.Empty,
            // this retry is skipped.
            if (!String.IsNullOrEmpty(_cachedUsername) && !String.IsNullOrEmpty(_cachedPassword))
            {
                data["username"] = _cachedUsername;
                data["password"] = _cachedPassword;
            }

            if (data.Keys.Count > 0)
            {
                try
                {
                    StartAuthentication(data);
                    return true;
                }
                catch (ApplicationException)
                {
                }
            }

            return false;
        }

        private void CacheLoginData(IDictionary<string, string> data)
        {
            _cachedUsername = data["username"];
            _cachedPassword = data["password"];
        }

        private void PersistLoginData(IDictionary<string, string> data)
        {
            var values = new Dictionary<string, string>();

            // All or nothing: if data lacks any key the store asks for, nothing is stored, and
            // keys the store does not list are dropped. With store keys {username, password} and
            // data holding only username, the method returns without storing.
            foreach (string key in LoginPersistence.Keys)
            {
                if (data.ContainsKey(key))
                {
                    values[key] = data[key];
                }
                else
                {
                    return;
                }
            }

            LoginPersistence.StoreAuthenticationData(CommunityId, values);
        }

        private void ClearCachedLoginData()
        {
            // Empty strings rather than null; the IsNullOrEmpty checks in AuthenticatedAs and
            // LoginWithCachedData treat both the same.
            _cachedUsername = String.Empty;
            _cachedPassword = String.Empty;
        }

        private void DeletePersistentLoginData()
        {
            LoginPersistence.DeleteAuthenticationData(CommunityId);
        }
    }
}
