// Stand-in for the credential storage COM coclass interface.
namespace MITETORCredentialStorageLib
{
    public interface MITETORCredentialManager : INOSCredentialManager
    {
    }
}
