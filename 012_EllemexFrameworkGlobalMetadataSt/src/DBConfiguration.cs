namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// One key/value entry of the database configuration.
    /// </summary>
    class DBConfiguration
    {
        internal string Key;
        internal string Value;
    }
}
