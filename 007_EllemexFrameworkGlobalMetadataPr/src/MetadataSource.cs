namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// Where a data receiver's member takes its metadata from: the general metadata of the object
    /// or the metadata of its streams.
    /// </summary>
    public enum MetadataSource
    {
        General,
        Stream
    }
}
