// Stand-in for the web plug-in's error interface: the message of the last failed call.
namespace MITETORWebDSPluginLib
{
    public interface INOSWebErrorInfo
    {
        string ErrorMessage { get; }
    }
}
