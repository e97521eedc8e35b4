/*
 * Provides an opaque native-layout exception holder and a process-wide list of teardown handlers.
 * exception_ptr hands its copy and destroy work to Module1. ModuleUninitializer is a single Stack
 * of handlers that runs them all when the app domain unloads or the process exits. Because a Stack
 * is enumerated from the top, the last handler added runs first. AddHandler and the unload pass
 * take the same lock.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Runtime;

namespace std
{
   /// <summary>
   /// The struct is an 8-byte opaque value; its bytes are only touched through Module1 calls.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    unsafe struct exception_ptr
    {
        [SpecialName]
        public static void Copy(exception_ptr* destination, exception_ptr* source)
        {
            Module1.__ExceptionPtrCopy(destination, source);
        }

        [SpecialName]
        public static void Destroy(exception_ptr* exceptionPtr)
        {
            Module1.__ExceptionPtrDestroy(exceptionPtr);
        }
    }
}


namespace CrtImplementationDetails {
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        /// <summary>
        /// This constructor lets the exception be rebuilt from serialized data.
        /// </summary>
        protected OpenMPWithMultipleAppdomainsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        public OpenMPWithMultipleAppdomainsException() {
        }
    }

    internal class ModuleUninitializer : Stack
    {
        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock is created before the instance, so it exists before any handler can be
            // added.
            lock_ = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler value = new EventHandler(SingletonDomainUnload);
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // The same delegate is hooked to both events, so either one starts the handler pass.
            currentDomain.DomainUnload += value;
            currentDomain.ProcessExit += value;
        }

        [PrePrepareMethod]
        [SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            // These calls mark the try as a constrained execution region, which gets the finally
            // that releases the lock ready ahead of time.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // lockTaken becomes true only once the lock is actually held, so the finally
                // releases it only in that case.
                Monitor.Enter(lock_, ref lockTaken);
                // If a handler throws, the handlers below it do not run, but the lock is still
                // released.
                foreach (object handler in this)
                {
                    ((EventHandler)handler)(source, arguments);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lock_);
                }
            }
        }

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(lock_, ref lockTaken);
                // The handler is prepared now so it can run inside the constrained region at
                // teardown.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lock_);
                }
            }
        }

        private static object lock_;

        internal static ModuleUninitializer _ModuleUninitializer;
    }

}
