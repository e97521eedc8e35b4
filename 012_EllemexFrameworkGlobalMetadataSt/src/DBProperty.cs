namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// One property value row of a media object: general (stream index -1) or of one stream.
    /// </summary>
    class DBProperty
    {
        internal const int GeneralStream = -1;

        internal int StreamIndex;
        internal string Name;
        internal int Source;
        internal string ValueType;
        internal string Value;
    }
}
