// Stand-in for the web plug-in's web page sign-in interface.
namespace MITETORWebDSPluginLib
{
    public interface INOSWebAuthorization
    {
        bool IsAuthorizationRequired();
        string GetAuthorizationUrl();
        void FinishAuthorization();
        bool ResetAuthorization();
    }
}
