// Stand-in for the DirectShow media type helper: nothing to free, as only a graph (absent here) fills a media type's format block.
namespace SelleVan.Common.Interop
{
    public static class DsUtils
    {
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
        }
    }
}
