// Stand-in for the web plug-in's info link enum: which of a provider's links is asked for.
namespace MITETORWebDSPluginLib
{
    public enum MITETORInfoLinkType
    {
        LINK_REGISTER = 0,
        LINK_TOU = 1
    }
}
