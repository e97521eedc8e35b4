// Stand-in for the web plug-in's self-update interface.
namespace MITETORWebDSPluginLib
{
    public interface INOSWebUpdate
    {
        bool IsUpdateAvailable { get; }
        bool Update();
    }
}
