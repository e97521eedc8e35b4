/*
 * Serializes access to the local SQLite database across every process by holding a named
 * system-wide mutex from construction until Dispose. The constructor waits on the mutex, then
 * reads the BeginActionTypes flags to decide whether to hook the connection's Update event and
 * whether to begin a transaction. While the connector is alive, the update handler records the
 * last inserted or updated row id and marks the database as changed. Dispose commits or rolls back
 * according to the CommitResult flag and unhooks the handler. It broadcasts IndexChanged only
 * after a commit that changed data, and it releases the mutex in every case, which must happen on
 * the thread that acquired it.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Threading;
using System.Diagnostics.Contracts;
using Ellemex.Framework.Toolkit;
using Ellemex.Framework.SmmBasics.Extensions;
using Ellemex.Framework.SmmBasics.Query;
using Ellemex.Framework.SmmBasics.Query.Filters;
using Ellemex.Framework.SmmContracts;
using Ellemex.Framework.GlobalMetadataStore.Queries;
using System.ComponentModel.Composition;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// SQLite specific.
    /// </summary>
    internal class SQLiteConnector : IDataStorageConnector, IDisposable
    {
        /// <summary>
        /// Use to lock database accessing. Help serialize access to local SQLite database.
        /// </summary>
        static private System.Threading.Mutex accessorLock = new System.Threading.Mutex(false, databaseLockId);

        /// <summary>
        /// A fixed name makes every process that uses this class open the same kernel mutex, so the
        /// lock holds between processes and not only between threads.
        /// </summary>
        const string databaseLockId = "0B794B25-8F78-45CB-ADA1-E3A668C97693";

        /// <summary>
        /// The flags are fixed at construction, except CommitResult, which NeededToCommit can still
        /// toggle before Dispose.
        /// </summary>
        BeginActionTypes actionTypes;
        ISimpleIpc messenger;

        public DbConnection Connection
        {
            get;
            set;
        }

        public DbTransaction Transaction
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the row id of the most recent insert or update the handler saw, and stays 0 if
        /// none was seen.
        /// </summary>
        public long ObjectId
        {
            get;
            set;
        }

        public bool IsDatabaseChanged
        {
            get;
            set;
        }

        /// <summary>
        /// For example, with StartTransaction|CommitResult, setting this to false clears only the
        /// CommitResult bit, so Dispose rolls the transaction back while the StartTransaction bit
        /// stays set.
        /// </summary>
        public bool NeededToCommit
        {
            get
            {
                return (this.actionTypes.HasFlag(BeginActionTypes.CommitResult));
            }
            set
            {
                if (value)
                {
                    this.actionTypes |= BeginActionTypes.CommitResult;
                }
                else
                {
                    this.actionTypes &= ~BeginActionTypes.CommitResult;
                }
            }
        }

        public SQLiteConnector(DbConnection connection, BeginActionTypes actionTypes, ISimpleIpc messenger)
        {
            try
            {
                try
                {
                    // lock after failed dispose will throw AbandonedMutexException
                    SQLiteConnector.accessorLock.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    // The abandoned wait already took ownership: it is released, the handle is
                    // closed and a new one is opened on the same name, so later waits in this
                    // process use it. The wait is then retried to take ownership once.
                    SQLiteConnector.accessorLock.ReleaseMutex();
                    SQLiteConnector.accessorLock.Close();
                    SQLiteConnector.accessorLock = new System.Threading.Mutex(false, databaseLockId);
                    SQLiteConnector.accessorLock.WaitOne();
                }

                this.ObjectId = 0;

                this.actionTypes = actionTypes;

                this.messenger = messenger;

                this.Connection = connection;

                // The cast requires a SQLiteConnection; any other DbConnection throws here, and
                // the general catch below disposes the connector and rethrows.
                if (actionTypes.HasFlag(BeginActionTypes.CatchUpdateObject))
                {
                    ((SQLiteConnection)this.Connection).Update += SQLiteUpdateEventHandler;
                }

                if (actionTypes.HasFlag(BeginActionTypes.StartTransaction))
                {
                    Transaction = this.Connection.BeginTransaction();
                }
            }
            catch (DbException ex)
            {
                // Clearing the commit flag makes Dispose roll back any transaction already begun,
                // and Dispose also releases the mutex taken above before the error is handled.
                this.NeededToCommit = false;
                this.Dispose();

                SQLiteAdapter.HandleDatabaseException("BeginActions failed", ex);
            }
            catch
            {
                this.NeededToCommit = false;
                this.Dispose();
                throw;
            }
        }

        // SQLite supported (http://www.sqlite.org/c3ref/update_hook.html)
        private void SQLiteUpdateEventHandler(object sender, UpdateEventArgs e)
        {
            // Delete events leave ObjectId unchanged but still mark the database as changed below.
            if (e.Event == UpdateEventType.Update || e.Event == UpdateEventType.Insert)
            {
                this.ObjectId = e.RowId;
            }

            if (!IsDatabaseChanged)
            {
                IsDatabaseChanged = true;
            }
        }
        #region IDisposable

        /// <summary>
        /// Implementation of IDisposable
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// The actual dispose procedure.
        /// </summary>
        /// <param name="disposing">Set to true if the method should release the resources, otherwise false.</param>
        private void Dispose(bool disposing)
        {
            // On the finalizer path the transaction, event and mutex are left untouched, since the
            // finalizer thread does not own the mutex; the method only calls NotDisposedError.
            if (!disposing)
            {
                this.NotDisposedError();
                return;
            }

            try
            {
                // Starts as true so that changes made without a transaction still count as
                // committed for the broadcast below.
                bool isCommitting = true;
                if (Transaction != null)
                {
                    if (this.actionTypes.HasFlag(BeginActionTypes.CommitResult))
                    {
                        Transaction.Commit();
                    }
                    else
                    {
                        Transaction.Rollback();
                        isCommitting = false;
                    }

                    this.Transaction.Dispose();
                    this.Transaction = null;
                }

                // Unhooking stops the connection, which outlives this object, from calling back
                // into a disposed connector.
                if (this.actionTypes.HasFlag(BeginActionTypes.CatchUpdateObject))
                {
                    ((SQLiteConnection)this.Connection).Update -= this.SQLiteUpdateEventHandler;
                }

                if (IsDatabaseChanged && messenger != null)
                {
                    // A rolled-back transaction sends no broadcast, because other processes would
                    // find nothing new.
                    if (isCommitting && this.actionTypes.HasFlag(BeginActionTypes.InformOthers))
                    {
                        // send it only after commiting
                        messenger.Broadcast(SimpleIpcMessage.IndexChanged);
                    }
                }
            }
            catch (Exception ex)
            {
                // for breakpointing purpose
                Logger.DebugFormat("Dispose exception:{0}", ex);
                // Rethrowing keeps the caller informed, and the finally block still releases the
                // mutex first.
                throw;
            }
            finally
            {
                // in any way it is necessary to release the mutex
                SQLiteConnector.accessorLock.ReleaseMutex();
            }

        }

        /// <summary>
        /// Finalizer to release resources.
        /// </summary>
        ~SQLiteConnector()
        {
            // Reached only when Dispose was never called, because Dispose suppresses finalization.
            this.Dispose(false);
        }

        #endregion IDisposable
    }
}
