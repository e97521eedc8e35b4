// Stand-in for the web plug-in's second web page sign-in interface: takes the page the sign-in ended on.
namespace MITETORWebDSPluginLib
{
    public interface INOSWebAuthorization2
    {
        void ProcessAuthResponseUrlTitle(string url, string title);
    }
}
