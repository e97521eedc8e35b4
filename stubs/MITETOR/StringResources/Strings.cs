// Stand-in for the MITETOR string resources: the English string table, read from the embedded Strings.resx.
namespace MITETOR.StringResources
{
    using System.Resources;

    public static class Strings
    {
        private static readonly ResourceManager Resources = new ResourceManager("MITETOR.StringResources.Strings", typeof(Strings).Assembly);

        /// <summary>
        /// The string stored under the key; a key the table lacks is returned as it is.
        /// </summary>
        public static string LoadString(string key)
        {
            string value = Resources.GetString(key);
            return value ?? key;
        }

        public static string IDS_AUTHENTICATION_AUTHOR_FAILED { get { return LoadString("IDS_AUTHENTICATION_AUTHOR_FAILED"); } }
        public static string IDS_AUTHENTICATION_LOGOIN_FAILED { get { return LoadString("IDS_AUTHENTICATION_LOGOIN_FAILED"); } }
        public static string IDS_AUTHENTICATION_LOGOUT_FAILED { get { return LoadString("IDS_AUTHENTICATION_LOGOUT_FAILED"); } }
        public static string IDS_AUTHENTICATION_WEBVIEW_TITLE { get { return LoadString("IDS_AUTHENTICATION_WEBVIEW_TITLE"); } }
        public static string IDS_BYTES { get { return LoadString("IDS_BYTES"); } }
        public static string IDS_COMMON_LOADING { get { return LoadString("IDS_COMMON_LOADING"); } }
        public static string IDS_COMMON_UPDATE_PROGRESS { get { return LoadString("IDS_COMMON_UPDATE_PROGRESS"); } }
        public static string IDS_COMMON_UPDATE_REQUIRED { get { return LoadString("IDS_COMMON_UPDATE_REQUIRED"); } }
        public static string IDS_COMMON_USERCURRENTLYLOGGEDON { get { return LoadString("IDS_COMMON_USERCURRENTLYLOGGEDON"); } }
        public static string IDS_ENGLISH { get { return LoadString("IDS_ENGLISH"); } }
        public static string IDS_ERROR { get { return LoadString("IDS_ERROR"); } }
        public static string IDS_ERROR_NOINTERNETCONNECTION { get { return LoadString("IDS_ERROR_NOINTERNETCONNECTION"); } }
        public static string IDS_EXPORT_CURRENTITEMTITLE { get { return LoadString("IDS_EXPORT_CURRENTITEMTITLE"); } }
        public static string IDS_EXPORT_TITLE { get { return LoadString("IDS_EXPORT_TITLE"); } }
        public static string IDS_EXPORT_UPLOADINGFILENOFM { get { return LoadString("IDS_EXPORT_UPLOADINGFILENOFM"); } }
        public static string IDS_EXPORT_UPLOADTOX { get { return LoadString("IDS_EXPORT_UPLOADTOX"); } }
        public static string IDS_EXPORT_UPLOADTOXFAILED { get { return LoadString("IDS_EXPORT_UPLOADTOXFAILED"); } }
        public static string IDS_EXPORT_UPLOADTOXSUCCESSFUL { get { return LoadString("IDS_EXPORT_UPLOADTOXSUCCESSFUL"); } }
        public static string IDS_FILESIZE { get { return LoadString("IDS_FILESIZE"); } }
        public static string IDS_FRENCH { get { return LoadString("IDS_FRENCH"); } }
        public static string IDS_GERMAN { get { return LoadString("IDS_GERMAN"); } }
        public static string IDS_ITALIAN { get { return LoadString("IDS_ITALIAN"); } }
        public static string IDS_JAPANESE { get { return LoadString("IDS_JAPANESE"); } }
        public static string IDS_KBPS { get { return LoadString("IDS_KBPS"); } }
        public static string IDS_REMAININGTIME { get { return LoadString("IDS_REMAININGTIME"); } }
        public static string IDS_SEC { get { return LoadString("IDS_SEC"); } }
        public static string IDS_SPANISH { get { return LoadString("IDS_SPANISH"); } }
        public static string IDS_TERMSOFUSE_TEXT { get { return LoadString("IDS_TERMSOFUSE_TEXT"); } }
        public static string IDS_TRANSFERRATE { get { return LoadString("IDS_TRANSFERRATE"); } }
        public static string IDS_TRANSFERRATETYPE_KBPS { get { return LoadString("IDS_TRANSFERRATETYPE_KBPS"); } }
    }
}
