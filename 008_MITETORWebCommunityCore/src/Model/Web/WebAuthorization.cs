/*
 * Wraps the plugin's authorization calls for one community. The pool's web objects act on
 * whichever provider was set last, so every member first selects this community. A typical
 * sequence is StartAuthentication to get the address, CommitAuthentication with the response,
 * IsAuthenticated to check, and CloseAuthentication to reset. Plugin ExternalExceptions become
 * ApplicationException, except in IsAuthenticated, which answers false.
 */
using System;
using System.Collections.Generic;
using MITETOR.WebCommunity.Core.Extensions;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    public class WebAuthorization : IWebAuthentication
    {
        private string CommunityId { get; set; }
        private IWebInstancePool WebInstancePool { get; set; }

        public WebAuthorization(string communityId, IWebInstancePool webInstancePool, AuthType authType)
        {
            WebInstancePool = webInstancePool;
            CommunityId = communityId;
            AuthenticationType = authType;
            // Starts as an empty string, not null, and no other member here assigns it.
            AuthenticatedAs = "";
        }

        public AuthType AuthenticationType { get; protected set; }

        public bool IsAuthenticated
        {
            get
            {
                try
                {
                    WebInstancePool.MITETORWeb.SetProviderSafely(CommunityId);
                    // Authenticated means the plugin reports that no authorization is required for
                    // the selected provider.
                    return WebInstancePool.MITETORWebAuthorization.IsAuthorizationRequired() == false;
                }
                catch (System.Runtime.InteropServices.ExternalException)
                {
                    return false;
                }
            }
        }

        public string AuthenticatedAs { get; private set; }

        // ReSharper disable once CyclomaticComplexity
        public IDictionary<string, string> StartAuthentication(IDictionary<string, string> data)
        {
            // The result holds a single entry, "url", with the address from the plugin.
            var response = new Dictionary<string, string>();

            try
            {
                WebInstancePool.MITETORWeb.SetProviderSafely(CommunityId);
                response["url"] = WebInstancePool.MITETORWebAuthorization.GetAuthorizationUrl();
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                throw new ApplicationException("Authorization Url retrieval failed.", e);
            }
            return response;
        }

        public void CommitAuthentication(string url = null, string title = null)
        {
            try
            {
                WebInstancePool.MITETORWeb.SetProviderSafely(CommunityId);
                // The response url and title are forwarded only for Authorization2 with a
                // non-empty url. Otherwise, such as Authorization2 with a null url, only
                // FinishAuthorization runs.
                if (!string.IsNullOrEmpty(url) && AuthenticationType == AuthType.Authorization2)
                {
                    WebInstancePool.MITETORWebAuthorization2.ProcessAuthResponseUrlTitle(url, title);
                }
                WebInstancePool.MITETORWebAuthorization.FinishAuthorization();
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                throw new ApplicationException("Authorization failed", e);
            }
        }

        public void CloseAuthentication()
        {
            try
            {
                WebInstancePool.MITETORWeb.SetProviderSafely(CommunityId);
                // A false result and a plugin exception both surface as ApplicationException with
                // the same message.
                if (!WebInstancePool.MITETORWebAuthorization.ResetAuthorization())
                {
                    throw new ApplicationException("De-authorization failed.");
                }
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                throw new ApplicationException("De-authorization failed.", e);
            }
        }
    }
}
