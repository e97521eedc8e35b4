// Stand-in for the web plug-in's self-update interface: tells whether an update is there and runs it.
namespace MITETORWebDSPluginLib
{
    public interface INOSWebUpdate
    {
        bool IsUpdateAvailable { get; }
        bool Update();
    }
}
