// Stand-in for the web plug-in's user name and password sign-in interface: signs in, reports who is signed in, signs out.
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
