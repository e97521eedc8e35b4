/*
 * Holds the SQL text the SQLite adapter runs against the Configuration, MediaObjects, Properties,
 * Changes and ExtractorVersionHistory tables. Values enter through named parameters, which the
 * adapter's Command helper binds from name/value pairs.
 */
namespace Ellemex.Framework.GlobalMetadataStore.Queries
{
    /// <summary>
    /// The SQL of the metadata database; every value goes in as a parameter.
    /// </summary>
    static class MetadataQueries
    {
        /// <summary>
        /// Counts entries in sqlite_master, so the result is 0 before the setup script has created
        /// the table.
        /// </summary>
        internal const string TableExists = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @name";

        internal const string SelectConfiguration = "SELECT Value FROM Configuration WHERE Key = @key";
        /// <summary>
        /// INSERT OR REPLACE overwrites a row that conflicts on a unique key instead of failing.
        /// </summary>
        internal const string StoreConfiguration = "INSERT OR REPLACE INTO Configuration (Key, Value) VALUES (@key, @value)";
        internal const string DeleteConfiguration = "DELETE FROM Configuration WHERE Key = @key";

        internal const string SelectObject =
            "SELECT ObjectRowId, FileModificationTime, Size, IsDeleted, IsMarkedAsDeleted, ChangeIndex, TriedKeys FROM MediaObjects WHERE MediaObjectId = @id";
        /// <summary>
        /// Ends in WHERE and a trailing space; GetAllMetadataWhere appends the condition text.
        /// </summary>
        internal const string SelectObjectsWhere =
            "SELECT MediaObjectId FROM MediaObjects WHERE ";
        /// <summary>
        /// Inserts only the id; the other columns take their table defaults, which EnsureObject
        /// reads back.
        /// </summary>
        internal const string InsertObject = "INSERT INTO MediaObjects (MediaObjectId) VALUES (@id)";
        internal const string UpdateObject =
            "UPDATE MediaObjects SET FileModificationTime = @time, Size = @size, IsDeleted = @deleted, IsMarkedAsDeleted = @marked, " +
            "ChangeIndex = @changeIndex, TriedKeys = @tried WHERE ObjectRowId = @row";
        internal const string MarkObjectsAsDeleted = "UPDATE MediaObjects SET IsMarkedAsDeleted = 1 WHERE MediaObjectId = @id";
        internal const string DeleteObject = "DELETE FROM MediaObjects WHERE MediaObjectId = @id";
        internal const string SelectMarkedAsDeleted = "SELECT MediaObjectId FROM MediaObjects WHERE IsMarkedAsDeleted = 1 ORDER BY ObjectRowId LIMIT @count";

        internal const string SelectProperties = "SELECT StreamIndex, Name, Source, ValueType, Value FROM Properties WHERE ObjectRowId = @row ORDER BY StreamIndex";
        internal const string StoreProperty =
            "INSERT OR REPLACE INTO Properties (ObjectRowId, StreamIndex, Name, Source, ValueType, Value) VALUES (@row, @stream, @name, @source, @type, @value)";
        internal const string DeleteProperty = "DELETE FROM Properties WHERE ObjectRowId = @row AND StreamIndex = @stream AND Name = @name";
        internal const string DeleteAllProperties = "DELETE FROM Properties WHERE ObjectRowId = @row";
        /// <summary>
        /// Leaves rows with a negative stream index untouched.
        /// </summary>
        internal const string DeleteStreamProperties = "DELETE FROM Properties WHERE ObjectRowId = @row AND StreamIndex >= 0";

        internal const string InsertChange = "INSERT INTO Changes (MediaObjectId) VALUES (@id)";
        /// <summary>
        /// IFNULL turns the MAX of an empty table into 0.
        /// </summary>
        internal const string LastChangeIndex = "SELECT IFNULL(MAX(ChangeIndex), 0) FROM Changes";
        /// <summary>
        /// The range excludes start and includes end. Each id appears once, ordered by its latest
        /// change in the range, so changes 5:A, 6:B, 7:A with start 4 and end 7 give B then A.
        /// </summary>
        internal const string SelectChangedIds =
            "SELECT MediaObjectId FROM Changes WHERE ChangeIndex > @start AND ChangeIndex <= @end GROUP BY MediaObjectId ORDER BY MAX(ChangeIndex)";

        internal const string SelectExtractorVersion = "SELECT Version, FirstChangeIndex FROM ExtractorVersionHistory WHERE ExtractorName = @name";
        internal const string StoreExtractorVersion =
            "INSERT OR REPLACE INTO ExtractorVersionHistory (ExtractorName, Version, FirstChangeIndex) VALUES (@name, @version, @first)";
    }
}
