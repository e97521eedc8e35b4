// Stand-in for the web plug-in COM class: a small local replacement of the community servers, in the folder the setting MITETOR.WebCommunity.CommunitiesFolder names (providers.xml: the providers, their limits, links and accounts; sign-in against those accounts, its session kept once under sessions/ for every object; web sign-in kept under authorizations/; uploads written with their properties under uploads/), failures through ErrorMessage, an update required while the file's root says updateRequired="true" (the update clears it).
namespace MITETORWebDSPluginLib
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Xml;
    using System.Xml.Linq;
    using NMCoFoundationLib;

    public class MITETORWebClass : INOSWeb, INOSWebInfo, INOSWebLogin, INOSWebAuthorization, INOSWebAuthorization2,
        INOSWebUpload, INOSWebUpdate, INOSWebErrorInfo
    {
        private const string FolderSetting = "MITETOR.WebCommunity.CommunitiesFolder";
        private const string MaxMediaSize = "MITETOR.WebDSPlugin.MaxMediaSize";
        private const int E_FAIL = unchecked((int)0x80004005);

        private static readonly object SessionLock = new object();

        private readonly IDictionary<string, object> _properties = new Dictionary<string, object>();
        private readonly Dictionary<string, string> _receivedTokens = new Dictionary<string, string>();
        private readonly string _folder;
        private XElement _communities;

        /// <summary>
        /// The folder is the setting's (relative to the program's folder), else
        /// LocalApplicationData/MITETOR/WebCommunity; without a providers.xml there no community is offered.
        /// </summary>
        public MITETORWebClass()
        {
            string folder = ConfigurationManager.AppSettings[FolderSetting];
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MITETOR", "WebCommunity");
            }
            _folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
        }

        #region INOSWeb

        public string Provider { get; set; }

        public IDictionary<string, object> Property
        {
            get { return _properties; }
        }

        public INMCFStringEnumerator EnumProviderIds(MITETORUsageType usageType)
        {
            ErrorMessage = null;
            var ids = new NMCFStringListClass();
            foreach (var provider in Providers)
            {
                var usage = (MITETORUsageType)Enum.Parse(typeof(MITETORUsageType), "MITETORUsageType_" + ((string)provider.Attribute("usage") ?? "Any"), true);
                if (usageType == MITETORUsageType.MITETORUsageType_Any || usage == MITETORUsageType.MITETORUsageType_Any || usage == usageType)
                {
                    ids.Add((string)provider.Attribute("id"));
                }
            }
            return ids.GetEnumerator();
        }

        public MITETORAuthType AuthType
        {
            get { return AuthTypeOf(Current); }
        }

        public string AccessTokenParameterName
        {
            get { return (string)Current.Attribute("accessTokenParameter") ?? "access_token"; }
        }

        #endregion

        #region INOSWebInfo

        public INMCFConstStringStringDictionary AvailableCategories
        {
            get
            {
                var categories = new NMCFStringStringDictionaryClass();
                foreach (var category in Current.Elements("category"))
                {
                    categories.SetValue((string)category.Attribute("id"), category.Value);
                }
                return categories;
            }
        }

        public INMCFConstStringList SupportedMediaTypes
        {
            get
            {
                var mediaTypes = new NMCFStringListClass();
                foreach (var mediaType in Current.Elements("mediaType"))
                {
                    mediaTypes.Add(mediaType.Value);
                }
                return mediaTypes;
            }
        }

        /// <summary>
        /// The restriction's text, or null when the provider sets none.
        /// </summary>
        public object GetRestriction(string name)
        {
            var restriction = Current.Elements("restriction").FirstOrDefault(item => (string)item.Attribute("name") == name);
            return restriction == null ? null : restriction.Value;
        }

        public string GetLink(MITETORInfoLinkType linkType)
        {
            var link = Current.Elements("link").FirstOrDefault(item => (string)item.Attribute("type") == linkType.ToString());
            return link == null ? null : link.Value;
        }

        #endregion

        #region INOSWebLogin

        public bool LoggedIn
        {
            get { return SessionUser() != null; }
        }

        public string UserName
        {
            get { return SessionUser() ?? string.Empty; }
        }

        /// <summary>
        /// Signs in with the "login" and "password" properties when the provider has that account.
        /// </summary>
        public bool Login()
        {
            ErrorMessage = null;
            try
            {
                string user = PropertyText("login");
                string password = PropertyText("password");
                if (!Current.Elements("account").Any(account => (string)account.Attribute("user") == user && (string)account.Attribute("password") == password))
                {
                    ErrorMessage = "The user name or the password is wrong.";
                    return false;
                }
                KeepSession(user);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

        public bool Logout()
        {
            ErrorMessage = null;
            if (Provider != null) KeepSession(null);
            return true;
        }

        #endregion

        #region INOSWebAuthorization, INOSWebAuthorization2

        public bool IsAuthorizationRequired()
        {
            ErrorMessage = null;
            return !File.Exists(AuthorizationFile(Current, ""));
        }

        /// <summary>
        /// The provider's sign-in page on this machine; the page is noted as opened until the sign-in
        /// is finished.
        /// </summary>
        public string GetAuthorizationUrl()
        {
            ErrorMessage = null;
            var provider = Current;
            string page = (string)provider.Attribute("authorizationUrl") ?? "http://localhost/authorize";
            string url = page + (page.Contains("?") ? "&" : "?") + "provider=" + Uri.EscapeDataString(Provider);
            string pending = AuthorizationFile(provider, ".pending");
            Directory.CreateDirectory(Path.GetDirectoryName(pending));
            File.WriteAllText(pending, url);
            return url;
        }

        /// <summary>
        /// Keeps the access token the page the browser ended on carries (in its query or fragment).
        /// </summary>
        public void ProcessAuthResponseUrlTitle(string url, string title)
        {
            ErrorMessage = null;
            string name = AccessTokenParameterName;
            _receivedTokens.Remove(Provider);
            Uri address;
            if (!Uri.TryCreate(url, UriKind.Absolute, out address)) return;
            foreach (string pair in (address.Query.TrimStart('?') + "&" + address.Fragment.TrimStart('#')).Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0 && Uri.UnescapeDataString(pair.Substring(0, equals)) == name)
                {
                    _receivedTokens[Provider] = Uri.UnescapeDataString(pair.Substring(equals + 1));
                }
            }
        }

        /// <summary>
        /// Grants the sign-in when its page was opened and, for AuthTypeAuthorization2, the page the
        /// browser ended on gave an access token.
        /// </summary>
        public void FinishAuthorization()
        {
            ErrorMessage = null;
            var provider = Current;
            string pending = AuthorizationFile(provider, ".pending");
            if (!File.Exists(pending)) throw Fail("No sign-in page was opened for " + Provider + ".");
            string grant = File.ReadAllText(pending);
            if (AuthTypeOf(provider) == MITETORAuthType.AuthTypeAuthorization2)
            {
                if (!_receivedTokens.TryGetValue(Provider, out grant) || string.IsNullOrEmpty(grant))
                {
                    throw Fail("The sign-in page gave no access token.");
                }
            }
            File.WriteAllText(AuthorizationFile(provider, ""), grant);
            File.Delete(pending);
            _receivedTokens.Remove(Provider);
        }

        public bool ResetAuthorization()
        {
            ErrorMessage = null;
            try
            {
                var provider = Current;
                File.Delete(AuthorizationFile(provider, ""));
                File.Delete(AuthorizationFile(provider, ".pending"));
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

        #endregion

        #region INOSWebUpload

        public bool UploadStream(IStream stream, string fileName)
        {
            IntPtr readCount = Marshal.AllocCoTaskMem(sizeof(int));
            try
            {
                return Receive(fileName, buffer =>
                {
                    stream.Read(buffer, buffer.Length, readCount);
                    return Marshal.ReadInt32(readCount);
                });
            }
            finally
            {
                Marshal.FreeCoTaskMem(readCount);
            }
        }

        public bool Upload(string fileName)
        {
            ErrorMessage = null;
            FileStream file;
            try
            {
                file = File.OpenRead(fileName);
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is UnauthorizedAccessException || e is ArgumentException)) throw;
                ErrorMessage = e.Message;
                return false;
            }
            using (file)
            {
                return Receive(fileName, buffer => file.Read(buffer, 0, buffer.Length));
            }
        }

        #endregion

        #region INOSWebUpdate, INOSWebErrorInfo

        /// <summary>
        /// Whether the communities file, as it is now, requires an update.
        /// </summary>
        public bool IsUpdateAvailable
        {
            get
            {
                ErrorMessage = null;
                return (bool?)LoadCommunities().Attribute("updateRequired") ?? false;
            }
        }

        /// <summary>
        /// Performs the required update: the communities file no longer requires one.
        /// </summary>
        public bool Update()
        {
            ErrorMessage = null;
            string path = Path.Combine(_folder, "providers.xml");
            try
            {
                if (File.Exists(path))
                {
                    var document = XDocument.Load(path);
                    document.Root.SetAttributeValue("updateRequired", null);
                    document.Save(path);
                }
                _communities = null;
                return true;
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is UnauthorizedAccessException || e is XmlException)) throw;
                ErrorMessage = e.Message;
                return false;
            }
        }

        public string ErrorMessage { get; private set; }

        #endregion

        #region Private Members

        private IEnumerable<XElement> Providers
        {
            get
            {
                if (_communities == null)
                {
                    _communities = LoadCommunities();
                }
                return _communities.Elements("provider");
            }
        }

        private XElement LoadCommunities()
        {
            string path = Path.Combine(_folder, "providers.xml");
            try
            {
                return File.Exists(path) ? XDocument.Load(path).Root : new XElement("communities");
            }
            catch (XmlException e)
            {
                throw Fail("The community list " + path + " cannot be read: " + e.Message);
            }
        }

        /// <summary>
        /// The entry of the provider set; a provider that is not offered fails with ErrorMessage set.
        /// </summary>
        private XElement Current
        {
            get
            {
                var provider = Providers.FirstOrDefault(item => (string)item.Attribute("id") == Provider);
                if (provider == null) throw Fail("The community '" + Provider + "' is not offered.");
                return provider;
            }
        }

        private static MITETORAuthType AuthTypeOf(XElement provider)
        {
            return (MITETORAuthType)Enum.Parse(typeof(MITETORAuthType), "AuthType" + ((string)provider.Attribute("auth") ?? "Login"), true);
        }

        private string AuthorizationFile(XElement provider, string suffix)
        {
            return Path.Combine(_folder, "authorizations", (string)provider.Attribute("id") + suffix);
        }

        /// <summary>
        /// The user signed in to the provider set. The servers keep one session per user and community,
        /// so it is kept once, in sessions/, for every object on every thread.
        /// </summary>
        private string SessionUser()
        {
            if (Provider == null) return null;
            string path = Path.Combine(_folder, "sessions", Provider);
            lock (SessionLock)
            {
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }
        }

        /// <summary>
        /// Starts the provider's session for the user, or ends it for null.
        /// </summary>
        private void KeepSession(string user)
        {
            string path = Path.Combine(_folder, "sessions", Provider);
            lock (SessionLock)
            {
                if (user == null)
                {
                    File.Delete(path);
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, user);
            }
        }

        private string PropertyText(string name)
        {
            object value;
            return _properties.TryGetValue(name, out value) ? Convert.ToString(value) : null;
        }

        /// <summary>
        /// Reads the whole upload into uploads/provider/, beside it the properties set (not the
        /// sign-in's) in name.xml. A read the sender stops (a cancelled transfer) fails with its COM
        /// error and leaves no part of the file behind.
        /// </summary>
        private bool Receive(string fileName, Func<byte[], int> read)
        {
            ErrorMessage = null;
            string target = null;
            bool created = false;
            try
            {
                var provider = Current;
                bool signedIn = AuthTypeOf(provider) == MITETORAuthType.AuthTypeLogin ? LoggedIn : File.Exists(AuthorizationFile(provider, ""));
                if (!signedIn)
                {
                    ErrorMessage = "Not signed in to " + Provider + ".";
                    return false;
                }
                long limit;
                long.TryParse((string)GetRestriction(MaxMediaSize), out limit);

                string folder = Path.Combine(_folder, "uploads", Provider);
                Directory.CreateDirectory(folder);
                target = Path.Combine(folder, Path.GetFileName(fileName));
                for (int number = 2; File.Exists(target); number++)
                {
                    target = Path.Combine(folder, Path.GetFileNameWithoutExtension(fileName) + " (" + number + ")" + Path.GetExtension(fileName));
                }

                long received = 0;
                using (var file = new FileStream(target, FileMode.CreateNew))
                {
                    created = true;
                    var buffer = new byte[81920];
                    int count;
                    while ((count = read(buffer)) > 0 && (limit <= 0 || received + count <= limit))
                    {
                        file.Write(buffer, 0, count);
                        received += count;
                    }
                    if (count > 0)
                    {
                        ErrorMessage = "The file is larger than " + Provider + " accepts (" + limit + " bytes).";
                    }
                }
                if (ErrorMessage != null)
                {
                    File.Delete(target);
                    return false;
                }

                var properties = new XElement("upload", new XAttribute("file", Path.GetFileName(target)), new XAttribute("user", UserName));
                foreach (var property in _properties.Where(item => item.Key != "login" && item.Key != "password"))
                {
                    properties.Add(new XElement("property", new XAttribute("name", property.Key), Convert.ToString(property.Value)));
                }
                properties.Save(target + ".xml");
                return true;
            }
            catch (Exception e)
            {
                if (created && File.Exists(target)) File.Delete(target);
                if (e is IOException || e is UnauthorizedAccessException)
                {
                    ErrorMessage = e.Message;
                    return false;
                }
                // Before anything was read, a COM error is the provider's, told through ErrorMessage.
                if (e is COMException && !created) return false;
                throw;
            }
        }

        private COMException Fail(string message)
        {
            ErrorMessage = message;
            return new COMException(message, E_FAIL);
        }

        #endregion
    }
}
