// Stand-in for the licence system's licence: there is no valid licence and no key, so every limitation is refused.
namespace Ellemex.License
{
    public static class License
    {
        /// <summary>Always false: no licence is installed.</summary>
        public static bool IsValid
        {
            get { return false; }
        }

        /// <summary>
        /// The value the licence grants for a limitation. Without a licence nothing is granted: 0.
        /// </summary>
        public static int GetLimitation(LicenseLimitationId limitationId)
        {
            return 0;
        }
    }
}
