// Stand-in for the web plug-in's usage type enum: which providers to list (upload, download or any).
namespace MITETORWebDSPluginLib
{
    public enum MITETORUsageType
    {
        MITETORUsageType_Any = 0,
        MITETORUsageType_Upload = 1,
        MITETORUsageType_Download = 2
    }
}
