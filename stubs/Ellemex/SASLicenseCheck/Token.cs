// Stand-in for the speech service licence's Token: the access token of the signed-in licence and when it expires.

using System;

namespace SASLicenseCheck
{
    public class Token
    {
        public string szToken { get; set; }

        public DateTime ExpiresUtc { get; set; }
    }
}
