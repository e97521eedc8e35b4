/*
 * Holds four configuration key names as string constants; each value is the class name, a dot and
 * the member name, as in SmmConfiguration.PolicyParameters.
 */
namespace Ellemex.Framework.SmmContracts
{
    public static class SmmConfiguration
    {
        public const string OipmDatabasePath = "SmmConfiguration.OipmDatabasePath";
        public const string GmdsDatabasePath = "SmmConfiguration.GmdsDatabasePath";
        public const string EllemexApplicationId = "SmmConfiguration.EllemexApplicationId";
        public const string PolicyParameters = "SmmConfiguration.PolicyParameters";
    }

}
