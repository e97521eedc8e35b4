// Stand-in for the web plug-in's provider info interface: categories, media types, limits and links.
namespace MITETORWebDSPluginLib
{
    using NMCoFoundationLib;

    public interface INOSWebInfo
    {
        INMCFConstStringStringDictionary AvailableCategories { get; }
        INMCFConstStringList SupportedMediaTypes { get; }
        object GetRestriction(string name);
        string GetLink(MITETORInfoLinkType linkType);
    }
}
