// Stand-in for the web plug-in's authentication type enum: user name and password, or sign-in through a web page.
namespace MITETORWebDSPluginLib
{
    public enum MITETORAuthType
    {
        AuthTypeLogin = 0,
        AuthTypeAuthorization = 1,
        AuthTypeAuthorization2 = 2
    }
}
