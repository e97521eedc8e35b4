// Stand-in for the web plug-in's main interface: current provider, provider list, auth type and upload properties.
namespace MITETORWebDSPluginLib
{
    using System.Collections.Generic;
    using NMCoFoundationLib;

    public interface INOSWeb
    {
        string Provider { get; set; }
        INMCFStringEnumerator EnumProviderIds(MITETORUsageType usageType);
        MITETORAuthType AuthType { get; }
        string AccessTokenParameterName { get; }
        IDictionary<string, object> Property { get; }
    }
}
