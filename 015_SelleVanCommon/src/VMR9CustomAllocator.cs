/*
 * Acts as a custom surface allocator and presenter for the DirectShow VMR-9 renderer. It builds a
 * Direct3D 9 device for a window, using the Ex interface when Windows is Vista or later. The
 * renderer calls AdviseNotify, then InitializeDevice, then GetSurface and PresentImage, and
 * finally TerminateDevice. PresentImage copies each frame into a swap surface borrowed from
 * PresentHelper, stamps it with the frame's start time, and raises OnPresentImage on the
 * dispatcher thread. The device and surface arrays are shared across threads under lock(this).
 */
using SelleVan.Common.Interop;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;

namespace SelleVan.Common
{
    public class VMR9CustomAllocator : DispatcherObject, IVMRSurfaceAllocator9, IVMRImagePresenter9, IDisposable
    {
        /// <summary>
        /// The unchecked cast is needed because this HRESULT is above int.MaxValue.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);
        private const ushort D3D_SDK_VERSION = 32;

        /// <summary>
        /// Only one of these two is created, chosen by IsVistaOrBetter; GetAdapterMonitor and
        /// CreateDevice take the same branch.
        /// </summary>
        private IDirect3D9 _d3d;
        private IDirect3D9Ex _d3dEx;
        private bool _disposed;

        /// <summary>
        /// Set by AdviseNotify; InitializeDevice returns E_FAIL while it is still null.
        /// </summary>
        private IVMRSurfaceAllocatorNotify9 _allocatorNotify;
        private readonly IntPtr _hWnd;
        private IDirect3DDevice9 _device;

        /// <summary>
        /// Surfaces lent to the renderer through GetSurface; InitializeDevice replaces them, and
        /// FreeSurfaces releases them and sets the array to null.
        /// </summary>
        private IntPtr[] DxSurfaces
        {
            get;
            set;
        }

        public event EventHandler<PresentImageArgs> OnPresentImage;

        /// <summary>
        /// Must be set before InitializeDevice or PresentImage runs, since both use it without a
        /// null check.
        /// </summary>
        public PresentHelper PresentHelper
        {
            get;
            set;
        }

        /// <summary>
        /// DispatcherObject captures the constructing thread's Dispatcher, so OnPresentImage is
        /// later raised on this thread.
        /// </summary>
        public VMR9CustomAllocator(IntPtr hWnd)
        {
            if (IsVistaOrBetter)
            {
                Direct3D.Direct3DCreate9Ex(D3D_SDK_VERSION, out _d3dEx);
            }
            else
            {
                _d3d = Direct3D.Direct3DCreate9(D3D_SDK_VERSION);
            }

            _hWnd = hWnd;
            // Creating the device here lets AdviseNotify hand it to the renderer straight away.
            CreateDevice();
        }

        private void InvokePresentImage(long pts)
        {
            // BeginInvoke queues the event, so the renderer thread does not wait on the UI while
            // it holds the lock in PresentImage.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var handler = OnPresentImage;
                if (handler != null)
                    handler(this, PresentImageArgs.Create(pts, -1));
            }));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer path only marks the object disposed; COM objects are released only by an
        /// explicit Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                // Surfaces are freed before the device and Direct3D objects that own them.
                TerminateDevice(IntPtr.Zero);

                if (_device != null)
                    Marshal.ReleaseComObject(_device);
                _device = null;

                if (_d3d != null)
                    Marshal.ReleaseComObject(_d3d);
                _d3d = null;

                if (_d3dEx != null)
                    Marshal.ReleaseComObject(_d3dEx);
                _d3dEx = null;

                if (_allocatorNotify != null)
                    Marshal.ReleaseComObject(_allocatorNotify);
            }

            _disposed = true;
        }

        public int StartPresenting(IntPtr dwUserID)
        {
            if (_device != null)
                return DsError.S_OK;

            return E_FAIL;
        }

        public int StopPresenting(IntPtr dwUserID)
        {
            return DsError.S_OK;
        }

        /// <summary>
        /// The lock serializes frame copies with InitializeDevice, GetSurface and FreeSurfaces.
        /// </summary>
        public int PresentImage(IntPtr dwUserID, ref VMR9PresentationInfo lpPresInfo)
        {
            lock (this)
            {
                int hr = DsError.S_OK;
                IntPtr pSurf = lpPresInfo.lpSurf;
                var pts = lpPresInfo.rtStart;

                var swap = this.PresentHelper.LockPresent();

                // When no swap surface is free, the frame is dropped but S_OK is still returned,
                // so the renderer keeps streaming.
                if (swap==null)
                    return hr;

                if (pSurf != IntPtr.Zero || swap.Surface != IntPtr.Zero)
                {
                    // Zero rectangles mean the whole source is copied to the whole destination,
                    // with no filtering when scaling.
                    _device.StretchRect(
                        pSurf,
                        IntPtr.Zero,
                        swap.Surface,
                        IntPtr.Zero,
                        D3DTEXTUREFILTERTYPE.D3DTEXF_NONE);
                }

                swap.Pts = pts;
                this.PresentHelper.UnLockPresent(swap);
                InvokePresentImage(pts);

                return hr;
            }
        }

        /// <summary>
        /// If the device reports it is not usable, this waits 1.5 s, rebuilds the device (which
        /// also frees all surfaces) and passes the new device to the renderer through
        /// ChangeD3DDevice.
        /// </summary>
        private void TestRestoreLostDevice()
        {
            if (_device == null)
                return;

            var hr = _device.TestCooperativeLevel();

            if (hr == DsError.S_OK)
                return;

            Thread.Sleep(1500);

            CreateDevice();

            var pDevice = GetCOMPointer(_device);
            _allocatorNotify.ChangeD3DDevice(pDevice, GetAdapterMonitor(0));
        }

        /// <summary>
        /// Every caller uses adapter 0, the same adapter that CreateDevice uses.
        /// </summary>
        private IntPtr GetAdapterMonitor(uint AdapterOrdinal)
        {
            var hMonitor = IsVistaOrBetter
                ?
                _d3dEx.GetAdapterMonitor(AdapterOrdinal)
                :
                _d3d.GetAdapterMonitor(AdapterOrdinal);

            return hMonitor;
        }

        /// <summary>
        /// Forces X8R8G8B8 texture surfaces. It allocates lpNumBuffers surfaces for the renderer,
        /// then a second set of PresentHelper.SurfaceNum surfaces for presenting. For example, with
        /// 3 requested and a SurfaceNum of 4, DxSurfaces gets 3 and PresentHelper gets 4. The
        /// returned value comes from the second allocation, and any exception becomes E_FAIL.
        /// </summary>
        public int InitializeDevice(IntPtr dwUserID, ref VMR9AllocationInfo lpAllocInfo, ref int lpNumBuffers)
        {
            if (_allocatorNotify == null)
                return E_FAIL;

            try
            {
                int result;
                lock (this)
                {
                    var pDevice = GetCOMPointer(_device);
                    var hMonitor = GetAdapterMonitor(0);
                    result = _allocatorNotify.SetD3DDevice(pDevice, hMonitor);

                    DsError.ThrowExceptionForHR(result);

                    lpAllocInfo.dwFlags |= VMR9SurfaceAllocationFlags.TextureSurface;
                    lpAllocInfo.Format = (int)D3DFORMAT.D3DFMT_X8R8G8B8;

                    // Monitor locks are reentrant, so the nested lock(this) inside FreeSurfaces
                    // succeeds here.
                    FreeSurfaces();

                    DxSurfaces = new IntPtr[lpNumBuffers];
                    result = _allocatorNotify.AllocateSurfaceHelper(ref lpAllocInfo, ref lpNumBuffers, DxSurfaces);

                    var num = PresentHelper.SurfaceNum;
                    IntPtr[] surfaceHandles = new IntPtr[num];
                    result = _allocatorNotify.AllocateSurfaceHelper(ref lpAllocInfo, ref num, surfaceHandles);

                    PresentHelper.Initialize(surfaceHandles);
                }

                return result;
            }
            catch (Exception)
            {
                return E_FAIL;
            }
        }

        public int TerminateDevice(IntPtr dwID)
        {
            FreeSurfaces();
            return DsError.S_OK;
        }

        /// <summary>
        /// The null check is repeated inside the lock because FreeSurfaces may clear the array
        /// between the first check and the lock. AddRef gives the caller its own reference, while
        /// DxSurfaces keeps the original.
        /// </summary>
        public int GetSurface(IntPtr dwUserID, int surfaceIndex, int surfaceFlags, out IntPtr lplpSurface)
        {
            lplpSurface = IntPtr.Zero;

            if (DxSurfaces == null)
                return E_FAIL;

            if (surfaceIndex >= DxSurfaces.Length)
                return E_FAIL;
            lock (this)
            {
                if (DxSurfaces == null)
                    return E_FAIL;

                lplpSurface = DxSurfaces[surfaceIndex];
                Marshal.AddRef(lplpSurface);
            }

            return 0;
        }

        public int AdviseNotify(IVMRSurfaceAllocatorNotify9 lpIVMRSurfAllocNotify)
        {
            int hr;
            bool taken = false;
            try
            {
                // Using the ref flag means Exit runs only if the lock was actually taken, even if
                // an exception occurs.
                Monitor.Enter(this, ref taken);
                _allocatorNotify = lpIVMRSurfAllocNotify;

                IntPtr hMonitor = GetAdapterMonitor(0);

                IntPtr pDevice = GetCOMPointer(_device);

                hr = _allocatorNotify.SetD3DDevice(pDevice, hMonitor);
            }
            finally
            {
                if (taken)
                    Monitor.Exit(this);
            }
            return hr;
        }

        /// <summary>
        /// Returns a raw IUnknown pointer without holding a reference: the AddRef from
        /// GetIUnknownForObject is undone at once, so the pointer stays valid only while the
        /// wrapper object lives.
        /// </summary>
        private static IntPtr GetCOMPointer(object COMObj)
        {
            if (!Marshal.IsComObject(COMObj))
                throw new ArgumentException("The argument is not a COM object", "COMObj");

            IntPtr ptr = Marshal.GetIUnknownForObject(COMObj);

            Marshal.Release(ptr);

            return ptr;
        }

        ~VMR9CustomAllocator()
        {
            Dispose(false);
        }

        private static bool IsVistaOrBetter
        {
            get
            {
                // Vista is Windows NT 6.0, so a major version of 6 or more selects the Direct3D9Ex
                // path.
                return Environment.OSVersion.Version.Major >= 6;
            }
        }

        /// <summary>
        /// Drops the old surfaces and device before creating a windowed X8R8G8B8 device on adapter
        /// 0. MULTITHREADED makes the device safe to call from several threads, and FPU_PRESERVE
        /// stops Direct3D from lowering the FPU precision.
        /// </summary>
        private void CreateDevice()
        {
            FreeSurfaces();

            if (_device != null)
                Marshal.FinalReleaseComObject(_device);
            _device = null;

            D3DPRESENT_PARAMETERS d3dpp = new D3DPRESENT_PARAMETERS();
            d3dpp.Windowed = 1;
            d3dpp.Flags = (int)D3DPRESENTFLAG.D3DPRESENTFLAG_VIDEO;
            d3dpp.BackBufferFormat = D3DFORMAT.D3DFMT_X8R8G8B8;
            d3dpp.SwapEffect = D3DSWAPEFFECT.D3DSWAPEFFECT_DISCARD;

            IntPtr ptr;

            if (IsVistaOrBetter)
            {
                _d3dEx.CreateDeviceEx(
                    0,
                    D3DDEVTYPE.D3DDEVTYPE_HAL,
                    _hWnd,
                    CreateFlags.D3DCREATE_FPU_PRESERVE | CreateFlags.D3DCREATE_MULTITHREADED | CreateFlags.D3DCREATE_SOFTWARE_VERTEXPROCESSING,
                    ref d3dpp,
                    IntPtr.Zero,
                    out ptr);
            }
            else
            {
                _d3d.CreateDevice(
                    0,
                    D3DDEVTYPE.D3DDEVTYPE_HAL,
                    _hWnd,
                    CreateFlags.D3DCREATE_FPU_PRESERVE | CreateFlags.D3DCREATE_MULTITHREADED | CreateFlags.D3DCREATE_SOFTWARE_VERTEXPROCESSING,
                    ref d3dpp,
                    out ptr);
            }

            _device = (IDirect3DDevice9)Marshal.GetObjectForIUnknown(ptr);
            // The wrapper holds its own reference, so the one returned by creation is released to
            // avoid leaking it.
            Marshal.Release(ptr);
        }

        private void FreeSurfaces()
        {
            // PresentHelper's surfaces are released outside the lock. Afterwards DxSurfaces is
            // null, so GetSurface fails until the next InitializeDevice, and zero slots are
            // skipped.
            if (this.PresentHelper != null)
                this.PresentHelper.Release();

            lock (this)
            {
                if (DxSurfaces != null)
                {
                    foreach (var item in DxSurfaces)
                    {
                        if (item != IntPtr.Zero)
                            Marshal.Release(item);
                    }
                }

                DxSurfaces = null;
            }
        }
    }
}
