// Stand-in for the web plug-in's web page sign-in interface: gives the sign-in page and finishes or resets the sign-in.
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
