// Stand-in for the web plug-in's user name and password sign-in interface.
namespace MITETORWebDSPluginLib
{
    public interface INOSWebLogin
    {
        bool LoggedIn { get; }
        string UserName { get; }
        bool Login();
        bool Logout();
    }
}
