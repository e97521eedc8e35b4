// Stand-in for the credential storage COM interface: named values kept per domain.
namespace MITETORCredentialStorageLib
{
    public interface INOSCredentialManager
    {
        void Init(string storageName, bool createIfMissing);
        string Domain { get; set; }
        bool Has(string key);
        string Get(string key);
        void Put(string key, string value);
        void Del(string key);
    }
}
