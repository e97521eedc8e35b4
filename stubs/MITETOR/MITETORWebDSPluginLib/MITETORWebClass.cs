// Stand-in for the web plug-in COM class: the community servers can't be reached here, so it keeps the provider and properties set, reports every server call as failed (ErrorMessage, COMException or false) and offers no update.
namespace MITETORWebDSPluginLib
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using NMCoFoundationLib;

    public class MITETORWebClass : INOSWeb, INOSWebInfo, INOSWebLogin, INOSWebAuthorization, INOSWebAuthorization2,
        INOSWebUpload, INOSWebUpdate, INOSWebErrorInfo
    {
        private const string ServiceAbsent = "The community service is not reachable.";
        private const int E_FAIL = unchecked((int)0x80004005);

        private readonly IDictionary<string, object> _properties = new Dictionary<string, object>();

        public string Provider { get; set; }

        public IDictionary<string, object> Property
        {
            get { return _properties; }
        }

        public string ErrorMessage { get; private set; }

        public INMCFStringEnumerator EnumProviderIds(MITETORUsageType usageType)
        {
            throw Absent();
        }

        public MITETORAuthType AuthType
        {
            get { throw Absent(); }
        }

        public string AccessTokenParameterName
        {
            get { throw Absent(); }
        }

        public INMCFConstStringStringDictionary AvailableCategories
        {
            get { throw Absent(); }
        }

        public INMCFConstStringList SupportedMediaTypes
        {
            get { throw Absent(); }
        }

        public object GetRestriction(string name)
        {
            throw Absent();
        }

        public string GetLink(MITETORInfoLinkType linkType)
        {
            throw Absent();
        }

        public bool LoggedIn
        {
            get { return false; }
        }

        public string UserName
        {
            get { return string.Empty; }
        }

        public bool Login()
        {
            ErrorMessage = ServiceAbsent;
            return false;
        }

        public bool Logout()
        {
            // No session was ever opened, so there is nothing left to end.
            return true;
        }

        public bool IsAuthorizationRequired()
        {
            return true;
        }

        public string GetAuthorizationUrl()
        {
            throw Absent();
        }

        public void FinishAuthorization()
        {
            throw Absent();
        }

        public bool ResetAuthorization()
        {
            return true;
        }

        public void ProcessAuthResponseUrlTitle(string url, string title)
        {
            throw Absent();
        }

        public bool UploadStream(IStream stream, string fileName)
        {
            ErrorMessage = ServiceAbsent;
            return false;
        }

        public bool Upload(string fileName)
        {
            ErrorMessage = ServiceAbsent;
            return false;
        }

        public bool IsUpdateAvailable
        {
            get { return false; }
        }

        public bool Update()
        {
            return false;
        }

        private COMException Absent()
        {
            ErrorMessage = ServiceAbsent;
            return new COMException(ServiceAbsent, E_FAIL);
        }
    }
}
