namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// The version of a metadata extractor and the change index from which data were extracted
    /// with it.
    /// </summary>
    class DBExtractorVersionHistory
    {
        internal string ExtractorName;
        internal string Version;
        internal long FirstChangeIndex;
    }
}
