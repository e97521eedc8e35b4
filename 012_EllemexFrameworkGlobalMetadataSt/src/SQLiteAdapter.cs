/*
 * Keeps media object metadata in an SQLite file. The constructor opens or creates the file, then
 * runs in ascending order the setup script of each database version newer than the one recorded in
 * the Configuration table. A failure closes the connection and is rethrown as
 * GlobalMetadataStoreException. Every data method works through a connector from BeginActions, and
 * each command is bound to that connector's connection and transaction. Storing or deleting a
 * record writes its property rows, then inserts a Changes row and records that row's id as the
 * object's change index, which GetMetadataIdsBetween later reads.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using Ellemex.Framework.GlobalMetadataStore.Queries;
using Ellemex.Framework.SmmBasics.Query;
using Ellemex.Framework.SmmContracts;
using Ellemex.Framework.Toolkit;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// The metadata database in an SQLite file. The file is created and brought to the newest
    /// database version on construction; every action runs through a connector from BeginActions.
    /// </summary>
    internal class SQLiteAdapter : IDataStorageAdapter
    {
        /// <summary>
        /// Key of the Configuration row holding the version the database was last set up to.
        /// </summary>
        internal const string DatabaseVersionKey = "DatabaseVersion";

        /// <summary>
        /// The database versions in ascending order, each with the script that sets it up.
        /// </summary>
        internal static readonly DatabaseVersion[] Versions = new[]
            {
                new DatabaseVersion
                    {
                        // A new version is added as a further entry with a higher Version and its
                        // own embedded script; SetUpDatabase runs it on databases still below it.
                        Version = new Version(1, 0),
                        SetupScriptResource = "Ellemex.Framework.GlobalMetadataStore.Scripts.GmdsSetup_1_0.sql"
                    }
            };

        /// <summary>
        /// Set to null by Dispose, which makes BeginActions throw ObjectDisposedException.
        /// </summary>
        private SQLiteConnection connection;
        private readonly ISimpleIpc messenger;

        public SQLiteAdapter(string databasePath, ISimpleIpc messenger)
        {
            if (String.IsNullOrEmpty(databasePath))
            {
                throw new ArgumentException("The database path is empty.", "databasePath");
            }

            this.messenger = messenger;
            try
            {
                // GetFullPath makes a relative path resolve against the current directory before
                // its folder is checked and created.
                string directory = Path.GetDirectoryName(Path.GetFullPath(databasePath));
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // ForeignKeys turns on SQLite's foreign key enforcement for this connection.
                var builder = new SQLiteConnectionStringBuilder { DataSource = databasePath, ForeignKeys = true };
                connection = new SQLiteConnection(builder.ConnectionString);
                connection.Open();
                SetUpDatabase();
            }
            catch (DbException ex)
            {
                // The connection is closed before the failure is turned into a
                // GlobalMetadataStoreException. HandleDatabaseException never returns, so the
                // constructor does not complete.
                Dispose();
                HandleDatabaseException("Cannot open the metadata database " + databasePath, ex);
            }
            catch (IOException ex)
            {
                Dispose();
                // File system failures, such as a directory that cannot be created, are reported
                // as CannotCreateGmds.
                throw new GlobalMetadataStoreException("Cannot create the metadata database " + databasePath, DBErrorCode.CannotCreateGmds, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                Dispose();
                throw new GlobalMetadataStoreException("Cannot create the metadata database " + databasePath, DBErrorCode.CannotCreateGmds, ex);
            }
        }

        /// <summary>
        /// The version the database was set up to.
        /// </summary>
        internal Version DatabaseVersion { get; private set; }

        /// <summary>
        /// Turns a database failure into a <see cref="GlobalMetadataStoreException"/> with the code
        /// that tells the caller what to do; it always throws.
        /// </summary>
        internal static void HandleDatabaseException(string message, DbException ex)
        {
            // A failure that is not an SQLiteException, or whose result code is not listed below,
            // is reported as Unknown.
            DBErrorCode code = DBErrorCode.Unknown;
            var sqliteException = ex as SQLiteException;
            if (sqliteException != null)
            {
                // The mask keeps the low 8 bits, which hold SQLite's primary result code, so an
                // extended code maps the same way as its primary code.
                switch ((SQLiteErrorCode)((int)sqliteException.ResultCode & 0xFF))
                {
                    case SQLiteErrorCode.Busy:
                    case SQLiteErrorCode.Locked:
                        code = DBErrorCode.Busy;
                        break;
                    case SQLiteErrorCode.Full:
                        code = DBErrorCode.DiskFull;
                        break;
                    case SQLiteErrorCode.Corrupt:
                    case SQLiteErrorCode.NotADb:
                        code = DBErrorCode.FatalError;
                        break;
                    case SQLiteErrorCode.CantOpen:
                    case SQLiteErrorCode.ReadOnly:
                    case SQLiteErrorCode.Perm:
                        code = DBErrorCode.CannotCreateGmds;
                        break;
                }
            }

            Logger.Error(string.Format(CultureInfo.InvariantCulture, "{0} ({1}): {2}", message, code, ex));
            // The logged line and the exception both carry the mapped code, and the original
            // exception is kept as the inner one.
            throw new GlobalMetadataStoreException(message + ": " + ex.Message, code, ex);
        }

        public IDataStorageConnector BeginActions(BeginActionTypes actionTypes)
        {
            if (connection == null)
            {
                throw new ObjectDisposedException("SQLiteAdapter");
            }

            // Each call makes a new connector over the one shared connection.
            return new SQLiteConnector(connection, actionTypes, messenger);
        }

        #region setup

        private void SetUpDatabase()
        {
            Version current = ReadDatabaseVersion();
            // Only versions above the stored one run, lowest first; a database already at or above
            // the newest entry runs nothing and keeps its stored version.
            foreach (DatabaseVersion version in Versions.Where(v => v.Version > current).OrderBy(v => v.Version))
            {
                // NeededToCommit is set only after both the script and the version row were
                // written; an exception in either skips it.
                using (IDataStorageConnector connector = BeginActions(BeginActionTypes.StartTransaction))
                {
                    Execute(connector, ReadSetupScript(version.SetupScriptResource));
                    StoreConfiguration(connector, new DBConfiguration { Key = DatabaseVersionKey, Value = version.Version.ToString() });
                    connector.NeededToCommit = true;
                }

                if (version.CustomSetupAction != null)
                {
                    // Runs after the connector is disposed and receives the version the database
                    // had before this step, for example 0.0 on a new file.
                    version.CustomSetupAction(this, current);
                }

                current = version.Version;
            }

            DatabaseVersion = current;
        }

        private Version ReadDatabaseVersion()
        {
            using (IDataStorageConnector connector = BeginActions(BeginActionTypes.None))
            {
                // A new file has no Configuration table yet, so the version reads as 0.0 and every
                // entry in Versions runs.
                if (Convert.ToInt64(Scalar(connector, MetadataQueries.TableExists, "@name", "Configuration"), CultureInfo.InvariantCulture) == 0)
                {
                    return new Version(0, 0);
                }

                DBConfiguration stored = GetConfiguration(connector, DatabaseVersionKey);
                // A Configuration table without the version row also counts as 0.0.
                return stored == null ? new Version(0, 0) : new Version(stored.Value);
            }
        }

        private static string ReadSetupScript(string resourceName)
        {
            using (Stream stream = typeof(SQLiteAdapter).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    // A script name that is not embedded in this assembly yields no stream.
                    throw new GlobalMetadataStoreException("The setup script " + resourceName + " is missing.", DBErrorCode.CannotCreateGmds, null);
                }

                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        #endregion

        #region metadata

        public bool GetMetadata(IDataStorageConnector connector, string id, DBMetadata metadata)
        {
            long rowId;
            // ReadObject fills the header fields and tried keys. False means there is no
            // MediaObjects row for the id, and metadata then has none of the object's values.
            if (!ReadObject(connector, id, metadata, out rowId))
            {
                return false;
            }

            using (SQLiteCommand command = Command(connector, MetadataQueries.SelectProperties, "@row", rowId))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Rows arrive in stream index order; a NULL value column becomes a null Value.
                    metadata.Properties.Add(new DBProperty
                        {
                            StreamIndex = reader.GetInt32(0),
                            Name = reader.GetString(1),
                            Source = reader.GetInt32(2),
                            ValueType = reader.GetString(3),
                            Value = reader.IsDBNull(4) ? null : reader.GetString(4)
                        });
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the record's values over the stored ones. When the file time changed, the stored
        /// values belong to an older file and go first; stream rows are replaced as a whole when
        /// the record has streams. Returns the change index of the write.
        /// </summary>
        public long StoreMetadata(IDataStorageConnector connector, string id, DBMetadata md)
        {
            var stored = new DBMetadata();
            // Creates the MediaObjects row when it is missing; stored then holds the current
            // header and tried keys.
            long rowId = EnsureObject(connector, id, stored);

            // A file time of 0 means unknown and never triggers this. With stored 100 and new 200,
            // every property and tried key is dropped, so only the new record's values remain. A
            // new time of 0, or an equal time, keeps them.
            if (md.FileModificationTimeTicks != 0 && stored.FileModificationTimeTicks != 0 &&
                md.FileModificationTimeTicks != stored.FileModificationTimeTicks)
            {
                Execute(connector, MetadataQueries.DeleteAllProperties, "@row", rowId);
                stored.TriedKeys.Clear();
            }

            // A record with at least one stream property replaces all stream rows; a record with
            // only general properties leaves the stored streams as they are.
            if (md.Properties.Any(p => p.StreamIndex != DBProperty.GeneralStream))
            {
                Execute(connector, MetadataQueries.DeleteStreamProperties, "@row", rowId);
            }

            foreach (DBProperty property in md.Properties)
            {
                // Each property is written with INSERT OR REPLACE, so a conflicting existing row
                // is overwritten.
                Execute(connector, MetadataQueries.StoreProperty, "@row", rowId, "@stream", property.StreamIndex, "@name", property.Name,
                    "@source", property.Source, "@type", property.ValueType, "@value", property.Value);
            }

            // A time or size of 0 in the record keeps the stored value.
            stored.FileModificationTimeTicks = md.FileModificationTimeTicks != 0 ? md.FileModificationTimeTicks : stored.FileModificationTimeTicks;
            stored.Size = md.Size != 0 ? md.Size : stored.Size;
            // Storing clears both deletion flags, which brings a deleted or marked object back.
            stored.IsDeleted = false;
            stored.IsMarkedAsDeleted = false;
            // Adds only keys not stored yet, keeping the stored keys first and in their order.
            stored.TriedKeys.AddRange(md.TriedKeys.Except(stored.TriedKeys).ToList());
            return WriteObject(connector, id, rowId, stored);
        }

        /// <summary>
        /// Removes the properties the record names (or all of them when the record is marked as
        /// deleted) and takes over its tried keys. Returns the change index of the write.
        /// </summary>
        public long DeleteMetadata(IDataStorageConnector connector, string id, DBMetadata md)
        {
            var stored = new DBMetadata();
            long rowId = EnsureObject(connector, id, stored);

            // A record flagged as deleted clears every property and tried key but keeps the file
            // time and size.
            if (md.IsDeleted)
            {
                Execute(connector, MetadataQueries.DeleteAllProperties, "@row", rowId);
                stored.TriedKeys.Clear();
                stored.IsDeleted = true;
            }
            else
            {
                foreach (DBProperty property in md.Properties)
                {
                    // Properties are matched by stream index and name only; their values are
                    // ignored.
                    Execute(connector, MetadataQueries.DeleteProperty, "@row", rowId, "@stream", property.StreamIndex, "@name", property.Name);
                }

                // Without the deletion flag, tried keys accumulate as in StoreMetadata, and a
                // nonzero file time is taken over.
                stored.TriedKeys.AddRange(md.TriedKeys.Except(stored.TriedKeys).ToList());
                if (md.FileModificationTimeTicks != 0)
                {
                    stored.FileModificationTimeTicks = md.FileModificationTimeTicks;
                }
            }

            // IsMarkedAsDeleted keeps its stored value here, unlike in StoreMetadata.
            return WriteObject(connector, id, rowId, stored);
        }

        public void DeleteMediaObjects(IDataStorageConnector connector, IEnumerable<string> ids, bool isOnlyAddingMark)
        {
            foreach (string id in ids)
            {
                if (isOnlyAddingMark)
                {
                    // Marking only sets the flag and adds no Changes row;
                    // GetObjectIdsMarkingAsDeleted later lists such objects.
                    Execute(connector, MetadataQueries.MarkObjectsAsDeleted, "@id", id);
                }
                else
                {
                    Execute(connector, MetadataQueries.DeleteObject, "@id", id);
                    // A full delete removes the row and still records a change, so
                    // GetMetadataIdsBetween reports the id and GetMetadata then returns false for
                    // it.
                    Execute(connector, MetadataQueries.InsertChange, "@id", id);
                }
            }
        }

        public IEnumerable<string> GetObjectIdsMarkingAsDeleted(IDataStorageConnector connector, int maxCount)
        {
            return ReadStrings(connector, MetadataQueries.SelectMarkedAsDeleted, "@count", maxCount);
        }

        /// <summary>
        /// The ids of the objects changed after change index start up to and including end.
        /// </summary>
        public IEnumerable<string> GetMetadataIdsBetween(IDataStorageConnector connector, long start, long end)
        {
            var range = new ChangeIndexRange(start, end);
            if (range.IsEmpty)
            {
                // An empty range returns without a query.
                return new string[0];
            }

            return ReadStrings(connector, MetadataQueries.SelectChangedIds, "@start", range.Start, "@end", range.End);
        }

        /// <summary>
        /// The records that meet the condition. The condition is a fixed SQL expression over the
        /// columns of MediaObjects; it reads the template's values through the parameters @id,
        /// @deleted, @marked and @changeIndex.
        /// </summary>
        public IEnumerable<DBMetadata> GetAllMetadataWhere(IDataStorageConnector connector, DBMetadata wantedValueTemplate, string condition)
        {
            // Booleans go in as 1 or 0 to match the integer flag columns that WriteObject writes.
            List<string> ids = ReadStrings(connector, MetadataQueries.SelectObjectsWhere + condition,
                "@id", wantedValueTemplate.ObjectId, "@deleted", wantedValueTemplate.IsDeleted ? 1 : 0,
                "@marked", wantedValueTemplate.IsMarkedAsDeleted ? 1 : 0, "@changeIndex", wantedValueTemplate.ChangeIndex);

            var result = new List<DBMetadata>();
            foreach (string id in ids)
            {
                var md = new DBMetadata();
                // An id whose row is gone by the time it is loaded is skipped.
                if (GetMetadata(connector, id, md))
                {
                    result.Add(md);
                }
            }

            return result;
        }

        internal long GetLastChangeIndex(IDataStorageConnector connector)
        {
            // Returns 0 when no change has been written yet.
            return Convert.ToInt64(Scalar(connector, MetadataQueries.LastChangeIndex), CultureInfo.InvariantCulture);
        }

        private bool ReadObject(IDataStorageConnector connector, string id, DBMetadata metadata, out long rowId)
        {
            using (SQLiteCommand command = Command(connector, MetadataQueries.SelectObject, "@id", id))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                {
                    rowId = 0;
                    return false;
                }

                // Column positions follow the order of SelectObject.
                rowId = reader.GetInt64(0);
                metadata.ObjectId = id;
                metadata.FileModificationTimeTicks = reader.GetInt64(1);
                metadata.Size = reader.GetInt64(2);
                metadata.IsDeleted = reader.GetInt64(3) != 0;
                metadata.IsMarkedAsDeleted = reader.GetInt64(4) != 0;
                metadata.ChangeIndex = reader.GetInt64(5);
                // Tried keys are kept as one newline-joined text: a\nb gives two keys, and an
                // empty text gives none.
                metadata.TriedKeys.AddRange(reader.GetString(6).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                return true;
            }
        }

        private long EnsureObject(IDataStorageConnector connector, string id, DBMetadata stored)
        {
            long rowId;
            if (!ReadObject(connector, id, stored, out rowId))
            {
                Execute(connector, MetadataQueries.InsertObject, "@id", id);
                // Read again after the insert to get the new row id and the column defaults.
                ReadObject(connector, id, stored, out rowId);
            }

            return rowId;
        }

        private long WriteObject(IDataStorageConnector connector, string id, long rowId, DBMetadata stored)
        {
            Execute(connector, MetadataQueries.InsertChange, "@id", id);
            // Read right after the Changes insert, so it is the id of that new row; this value is
            // returned as the change index and stored on the object.
            long changeIndex = ((SQLiteConnection)connector.Connection).LastInsertRowId;
            Execute(connector, MetadataQueries.UpdateObject, "@time", stored.FileModificationTimeTicks, "@size", stored.Size,
                "@deleted", stored.IsDeleted ? 1 : 0, "@marked", stored.IsMarkedAsDeleted ? 1 : 0, "@changeIndex", changeIndex,
                "@tried", string.Join("\n", stored.TriedKeys), "@row", rowId);
            return changeIndex;
        }

        #endregion

        #region configuration and extractor versions

        public DBConfiguration GetConfiguration(IDataStorageConnector connector, string key)
        {
            object value = Scalar(connector, MetadataQueries.SelectConfiguration, "@key", key);
            if (value == null)
            {
                // ExecuteScalar gives null when no row matches. A row whose value is NULL gives
                // DBNull and yields a configuration with a null Value.
                return null;
            }

            return new DBConfiguration { Key = key, Value = value == DBNull.Value ? null : (string)value };
        }

        public void StoreConfiguration(IDataStorageConnector connector, DBConfiguration configuration)
        {
            // A null Value is stored as SQL NULL through Command.
            Execute(connector, MetadataQueries.StoreConfiguration, "@key", configuration.Key, "@value", configuration.Value);
        }

        public void DeleteConfguration(IDataStorageConnector connector, string key)
        {
            Execute(connector, MetadataQueries.DeleteConfiguration, "@key", key);
        }

        public bool GetExtractorVersionHistory(IDataStorageConnector connector, DBExtractorVersionHistory evInfo)
        {
            using (SQLiteCommand command = Command(connector, MetadataQueries.SelectExtractorVersion, "@name", evInfo.ExtractorName))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                {
                    return false;
                }

                // evInfo is filled in place; it keeps its old values when false is returned.
                evInfo.Version = reader.GetString(0);
                evInfo.FirstChangeIndex = reader.GetInt64(1);
                return true;
            }
        }

        public void StoreExtractorVersionHistory(IDataStorageConnector connector, DBExtractorVersionHistory versionInfo)
        {
            Execute(connector, MetadataQueries.StoreExtractorVersion, "@name", versionInfo.ExtractorName, "@version", versionInfo.Version,
                "@first", versionInfo.FirstChangeIndex);
        }

        #endregion

        #region commands

        private static SQLiteCommand Command(IDataStorageConnector connector, string sql, params object[] parameters)
        {
            // Binding the connector's transaction makes the command run inside it.
            var command = new SQLiteCommand(sql, (SQLiteConnection)connector.Connection, (SQLiteTransaction)connector.Transaction);
            // Parameters are flat name/value pairs such as "@row", 5, "@name", "x"; a trailing
            // name without a value is ignored.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                // A null value becomes DBNull.Value so it binds as SQL NULL.
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }

            return command;
        }

        private static void Execute(IDataStorageConnector connector, string sql, params object[] parameters)
        {
            using (SQLiteCommand command = Command(connector, sql, parameters))
            {
                command.ExecuteNonQuery();
            }
        }

        private static object Scalar(IDataStorageConnector connector, string sql, params object[] parameters)
        {
            using (SQLiteCommand command = Command(connector, sql, parameters))
            {
                return command.ExecuteScalar();
            }
        }

        private static List<string> ReadStrings(IDataStorageConnector connector, string sql, params object[] parameters)
        {
            var result = new List<string>();
            using (SQLiteCommand command = Command(connector, sql, parameters))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Only the first column is read, as a string.
                    result.Add(reader.GetString(0));
                }
            }

            return result;
        }

        #endregion

        public void Dispose()
        {
            // A second call does nothing.
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }
    }
}
