/*
 * Hands out one web COM object per managed thread, creating it on first use and reusing it
 * afterwards, so a provider set on one view is seen by calls through another view on the same
 * thread. Every public property returns that same per-thread object, typed as a different
 * interface. Clear sets a named system event and drops all cached objects, and the constructor
 * resets that event.
 */
using MITETOR.WebCommunity.Core.Interfaces;
using MITETORWebDSPluginLib;
using System.Collections.Generic;
using System.Threading;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    public class WebInstancePool : IWebInstancePool
    {
        #region Private Fields

        /// <summary>
        /// Static, so this lock is shared by every pool instance, even though each instance has its
        /// own dictionary.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Named manual-reset event created once per process; once set, it stays set until a pool
        /// constructor resets it.
        /// </summary>
        private static EventWaitHandle exitHandle = new EventWaitHandle(false,
                                            EventResetMode.ManualReset,
                                            "MITETOR.MITETORHttpLib.HttpConnectionEventName.{CE5DC8AE-9D26-49BC-B850-B70F3590985A}");

        #endregion Private Fields

        #region Construtor

        public WebInstancePool()
        {
            MitetorWebInstancePool = new Dictionary<int, MITETORWebClass>();
            // Reset here so that constructing a new pool removes any signal left by an earlier
            // Clear.
            exitHandle.Reset();
        }

        #endregion Construtor

        #region Properties

        /// <summary>
        /// Keyed by ManagedThreadId. Only Clear removes entries, so the object of a finished thread
        /// stays until then.
        /// </summary>
        private IDictionary<int, MITETORWebClass> MitetorWebInstancePool { get; set; }

        public INOSWebUpload MITETORWebUpload
        {
            get
            {
                return CreateThreadBasedUniqueWebClass();
            }
        }

        public INOSWebUpdate MITETORWebUpdate
        {
            get
            {
                return CreateThreadBasedUniqueWebClass();
            }
        }

        public INOSWebAuthorization MITETORWebAuthorization
        {
            get
            {
                return CreateThreadBasedUniqueWebClass();
            }
        }

        public INOSWebAuthorization2 MITETORWebAuthorization2
        {
            get
            {
                return CreateThreadBasedUniqueWebClass();
            }
        }

        public INOSWebLogin MITETORWebLogin
        {
            get
            {
                return CreateThreadBasedUniqueWebClass();
            }
        }

        public INOSWeb MITETORWeb
        {
            get
            {
                return CreateThreadBasedUniqueWebClass();
            }
        }

        public INOSWebInfo MITETORWebInfo
        {
            get
            {
                return CreateThreadBasedUniqueWebClass();
            }
        }

        public INOSWebErrorInfo MITETORWebErrorInfo
        {
            get
            {
                return CreateThreadBasedUniqueWebClass();
            }
        }

        #endregion Properties

        #region IWebInstancePool

        public void Clear()
        {
            if (exitHandle != null)
            {
                // The named event is set before the cached objects are dropped.
                exitHandle.Set();
            }

            lock (syncRoot)
            {
                MitetorWebInstancePool.Clear();
            }
        }

        private MITETORWebClass CreateThreadBasedUniqueWebClass()
        {
            lock (syncRoot)
            {
                // Dictionary is not thread-safe, so the lock guards the lookup and insert against
                // other threads adding their own entries; a thread seen for the first time gets a
                // new MITETORWebClass.
                if (!MitetorWebInstancePool.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                {
                    MitetorWebInstancePool[Thread.CurrentThread.ManagedThreadId] = new MITETORWebClass();
                }


                return MitetorWebInstancePool[Thread.CurrentThread.ManagedThreadId];
            }
        }

        #endregion IWebInstancePool
    }
}
