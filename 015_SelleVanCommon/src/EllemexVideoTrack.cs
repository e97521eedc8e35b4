/*
 * Supplies the fixed analytics settings and a per-user client id, storing a new GUID the first
 * time the saved id is empty.
 */
namespace SelleVan.Common
{
    public class EllemexVideoTrack
    {
        public const string TrackingId = "UA-00000000-0";

        public const string Domain = "www.vendor.example";

        public const int SessionCount = 450;

        private static string ClientId = string.Empty;

        public static string GetClientId()
        {
            ClientId = AppSolution.UserDataConfig.UserData.ClientId;

            // An empty id means none was made yet. Save writes only when data collection is
            // allowed; otherwise the new id lives only in the cached config for this run.
            if (ClientId == string.Empty || ClientId == "")
            {
                AppSolution.UserDataConfig.UserData.ClientId = System.Guid.NewGuid().ToString();
                AppSolution.UserDataConfig.Save();
                ClientId = AppSolution.UserDataConfig.UserData.ClientId;
            }
            return ClientId;
        }

        public static int GetSessionCount()
        {
            return SessionCount;
        }
    }
}
