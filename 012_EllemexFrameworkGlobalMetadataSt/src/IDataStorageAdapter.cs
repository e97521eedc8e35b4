/*
 * Declares the read, store and delete operations for metadata, configuration entries and extractor
 * version history. A caller first gets a connector from BeginActions with the flags it needs. It
 * then passes that same connector to each later call, so those calls share its connection,
 * transaction and change state.
 */
using System.Collections.Generic;
using System.Data.Common;

using Ellemex.Framework.Toolkit;

namespace Ellemex.Framework.GlobalMetadataStore
{
	interface IDataStorageAdapter : System.IDisposable
	{
		bool GetMetadata(IDataStorageConnector connector, string id, DBMetadata metadata);
		DBConfiguration GetConfiguration(IDataStorageConnector connector, string key);
		bool GetExtractorVersionHistory(IDataStorageConnector connector, DBExtractorVersionHistory evInfo);

		long StoreMetadata(IDataStorageConnector connector, string id, DBMetadata md);
		void StoreConfiguration(IDataStorageConnector connector, DBConfiguration configuration);
		void StoreExtractorVersionHistory(IDataStorageConnector connector, DBExtractorVersionHistory versionInfo);

		long DeleteMetadata(IDataStorageConnector connector, string id, DBMetadata md);
		void DeleteConfguration(IDataStorageConnector connector, string key);
		void DeleteMediaObjects(IDataStorageConnector connector, IEnumerable<string> ids, bool isOnlyAddingMark);

		IEnumerable<string> GetObjectIdsMarkingAsDeleted(IDataStorageConnector connector, int maxCount);

		IEnumerable<string> GetMetadataIdsBetween(IDataStorageConnector connector, long start, long end);
		IEnumerable<DBMetadata> GetAllMetadataWhere(IDataStorageConnector connector, DBMetadata wantedValueTemplate, string condition);
		/// <summary>
		/// Produces the connector that every other member here expects; All asks for a transaction,
		/// broadcast, listener and commit together.
		/// </summary>
		IDataStorageConnector BeginActions(BeginActionTypes actionTypes);
	}
}
