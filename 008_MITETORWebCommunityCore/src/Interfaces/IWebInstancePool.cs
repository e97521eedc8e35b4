using MITETORWebDSPluginLib;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Hands out the web plug-in object of the calling thread through each of its interfaces.
    /// </summary>
    public interface IWebInstancePool
    {
        INOSWebUpload MITETORWebUpload { get; }
        INOSWebUpdate MITETORWebUpdate { get; }
        INOSWebAuthorization MITETORWebAuthorization { get; }
        INOSWebAuthorization2 MITETORWebAuthorization2 { get; }
        INOSWebLogin MITETORWebLogin { get; }
        INOSWeb MITETORWeb { get; }
        INOSWebInfo MITETORWebInfo { get; }
        INOSWebErrorInfo MITETORWebErrorInfo { get; }
        void Clear();
    }
}
