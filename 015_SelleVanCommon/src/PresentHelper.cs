using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SelleVan.Common
{
    /// <summary>
    /// Hands video frames from the playback graph to the player that shows them, in one of two ways.
    /// Surfaces: the renderer fills a free surface (LockPresent/UnLockPresent) and the player shows
    /// the newest filled one (LockRender/UnLockRender); a surface being shown is never filled.
    /// Bitmap: the grabber copies each frame into a shared memory section (UpdateBitmap) that backs
    /// the bitmap the player shows (CreateBitmap). It also keeps the media's duration, frame size,
    /// aspect ratio and frame duration as the graph reports them.
    /// </summary>
    public class PresentHelper
    {
        /// <summary>
        /// One surface of the chain.
        /// </summary>
        public class SurfaceInfo
        {
            public IntPtr Surface;
            public long Pts;
            public bool IsPresented;
        }

        private const uint PAGE_READWRITE = 0x04;
        private const uint FILE_MAP_ALL_ACCESS = 0xF001F;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpAttributes, uint flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        private static extern void CopyMemory(IntPtr destination, IntPtr source, UIntPtr length);

        private readonly object _lock = new object();
        private readonly int _surfaceNum;
        private SurfaceInfo[] _surfaces;
        private int _latest = -1;
        private int _rendering = -1;
        private int _next;

        private IntPtr _section = IntPtr.Zero;
        private IntPtr _view = IntPtr.Zero;
        private int _bitmapSize;

        public PresentHelper(int surfaceNum)
        {
            _surfaceNum = Math.Max(1, surfaceNum);
            AspectRatio = Size.Empty;
        }

        public long Duration { get; set; }

        public long FrameDuration { get; set; }

        public Size Resolution { get; set; }

        public Size AspectRatio { get; set; }

        /// <summary>
        /// How many surfaces the renderer is asked to allocate for <see cref="Initialize"/>.
        /// </summary>
        public int SurfaceNum
        {
            get { return _surfaceNum; }
        }

        #region Surfaces

        public void Initialize(IntPtr[] surfaces)
        {
            lock (_lock)
            {
                _surfaces = new SurfaceInfo[surfaces.Length];
                for (int i = 0; i < surfaces.Length; i++)
                {
                    _surfaces[i] = new SurfaceInfo { Surface = surfaces[i], IsPresented = true };
                }
                _latest = -1;
                _rendering = -1;
                _next = 0;
            }
        }

        /// <summary>
        /// A surface to fill with the next frame; null when none is free (the frame is then dropped).
        /// </summary>
        public SurfaceInfo LockPresent()
        {
            lock (_lock)
            {
                if (_surfaces == null || _surfaces.Length == 0)
                {
                    return null;
                }
                for (int n = 0; n < _surfaces.Length; n++)
                {
                    int index = (_next + n) % _surfaces.Length;
                    if (index != _rendering)
                    {
                        _next = (index + 1) % _surfaces.Length;
                        return _surfaces[index];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The filled surface becomes the newest frame to show.
        /// </summary>
        public void UnLockPresent(SurfaceInfo info)
        {
            lock (_lock)
            {
                int index = Array.IndexOf(_surfaces, info);
                if (index >= 0)
                {
                    info.IsPresented = false;
                    _latest = index;
                }
            }
        }

        /// <summary>
        /// The newest filled surface, kept from being filled until UnLockRender; null when there is none.
        /// </summary>
        public SurfaceInfo LockRender()
        {
            lock (_lock)
            {
                if (_surfaces == null || _latest < 0)
                {
                    return null;
                }
                _rendering = _latest;
                return _surfaces[_latest];
            }
        }

        public void UnLockRender(SurfaceInfo info)
        {
            lock (_lock)
            {
                info.IsPresented = true;
                _rendering = -1;
            }
        }

        /// <summary>
        /// Releases the surfaces handed to <see cref="Initialize"/>.
        /// </summary>
        public void Release()
        {
            lock (_lock)
            {
                if (_surfaces != null)
                {
                    foreach (SurfaceInfo info in _surfaces)
                    {
                        if (info.Surface != IntPtr.Zero)
                        {
                            Marshal.Release(info.Surface);
                            info.Surface = IntPtr.Zero;
                        }
                    }
                }
                _surfaces = null;
                _latest = -1;
                _rendering = -1;
            }
        }

        #endregion

        #region Bitmap

        /// <summary>
        /// A 32-bit bitmap of the given size over a new shared memory section, which UpdateBitmap fills.
        /// </summary>
        public BitmapSource CreateBitmap(Size size)
        {
            lock (_lock)
            {
                CloseBitmap();
                int width = (int)size.Width;
                int height = (int)size.Height;
                int stride = width * 4;
                _bitmapSize = stride * height;
                _section = CreateFileMapping(new IntPtr(-1), IntPtr.Zero, PAGE_READWRITE, 0, (uint)_bitmapSize, null);
                _view = MapViewOfFile(_section, FILE_MAP_ALL_ACCESS, 0, 0, new UIntPtr((uint)_bitmapSize));
                return Imaging.CreateBitmapSourceFromMemorySection(_section, width, height, PixelFormats.Bgr32, stride, 0);
            }
        }

        /// <summary>
        /// Copies a frame into the bitmap's memory; false when there is no bitmap or no frame.
        /// </summary>
        public bool UpdateBitmap(IntPtr buffer, int bufferLen)
        {
            lock (_lock)
            {
                if (_view == IntPtr.Zero || buffer == IntPtr.Zero || bufferLen <= 0)
                {
                    return false;
                }
                CopyMemory(_view, buffer, new UIntPtr((uint)Math.Min(bufferLen, _bitmapSize)));
                return true;
            }
        }

        public void CloseBitmap()
        {
            lock (_lock)
            {
                if (_view != IntPtr.Zero)
                {
                    UnmapViewOfFile(_view);
                    _view = IntPtr.Zero;
                }
                if (_section != IntPtr.Zero)
                {
                    CloseHandle(_section);
                    _section = IntPtr.Zero;
                }
                _bitmapSize = 0;
            }
        }

        #endregion
    }
}
