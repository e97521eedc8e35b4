/*
 * Loads a native library from a path in the constructor and returns managed delegates bound to its
 * exports by name. GetDelegate returns null when the export is not found, instead of throwing. The
 * library handle is freed once, by Dispose or by the finalizer, and then set to zero.
 */
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common
{
    public class DynamicDllLoader : IDisposable
    {
        private IntPtr hLib;
        private bool _isDisposed;

        public DynamicDllLoader(string dllPath)
        {
            if (dllPath == null)
            {
                throw new ArgumentNullException("dllPath");
            }

            hLib = NativeMethods.LoadLibrary(dllPath);
        }

        /// <summary>
        /// Looks up the export in the handle loaded by the constructor and wraps it in a delegate
        /// of the given type, whose signature must match the native function.
        /// </summary>
        public Delegate GetDelegate(string apiName, Type type)
        {
            if (apiName == null)
            {
                throw new ArgumentNullException("apiName");
            }

            IntPtr addr = NativeMethods.GetProcAddress(hLib, apiName);

            if (addr == IntPtr.Zero)
            {
                return null;
            }

            return Marshal.GetDelegateForFunctionPointer(addr, type);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both the Dispose and finalizer paths free the library, because the handle is unmanaged;
        /// the flag stops a second FreeLibrary call.
        /// </summary>
        private void Dispose(bool releaseManagedResources)
        {
            if (_isDisposed == false)
            {
                NativeMethods.FreeLibrary(hLib);
                hLib = IntPtr.Zero;
                _isDisposed = true;
            }
        }

        ~DynamicDllLoader()
        {
            Dispose(false);
        }
    }
}
