// Stand-in for the editor's TokenHelper: fetches the speech service token of the licence and tells whether it can be used.

using System;
using System.Threading.Tasks;

namespace SelleVan.Editing
{
    public static class TokenHelper
    {
        public static Task<SASLicenseCheck.Token> GetTokenAsync()
        {
            return Task.FromResult(SASLicenseCheck.SASLicenseCheckProxy.SAS_GetToken());
        }

        /// <summary>
        /// A token is usable when it is there, not empty and not expired.
        /// </summary>
        public static bool IsValid(SASLicenseCheck.Token token)
        {
            return token != null && !string.IsNullOrEmpty(token.szToken) && token.ExpiresUtc > DateTime.UtcNow;
        }
    }
}
