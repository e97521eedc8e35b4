// Stand-in for the credential storage COM coclass interface: the type CoreFactory keeps its credential manager as.
namespace MITETORCredentialStorageLib
{
    public interface MITETORCredentialManager : INOSCredentialManager
    {
    }
}
