/*
 * Carries state between adapter calls: the connection, its transaction, an object id, and flags
 * for database changes and a pending commit.
 */
using System.Data.Common;

namespace Ellemex.Framework.GlobalMetadataStore
{
	interface IDataStorageConnector : System.IDisposable
    {
        DbConnection Connection { get; set; }
        DbTransaction Transaction { get; set; }
        long ObjectId { get; set; }
        bool IsDatabaseChanged { get; set; }
        bool NeededToCommit { get; set; }
	}
}
