// Stand-in for the speech service licence check: there is no licence here, so no token is ever handed out.

namespace SASLicenseCheck
{
    public static class SASLicenseCheckProxy
    {
        public static void SAS_UseTestServer()
        {
        }

        /// <summary>
        /// Asks for the token of the licence: always refused (an empty token).
        /// </summary>
        public static Token SAS_GetToken()
        {
            return new Token { szToken = string.Empty, ExpiresUtc = System.DateTime.MinValue };
        }
    }
}
