/*
 * Hosts a native child window, ControlHost, as the element's only visual child, and has the
 * builder draw video into that window handle instead of into WPF bitmaps. Init creates a
 * media-file or timeline builder, waits until the host has a handle, gives it to the builder as
 * HWndVideo and always switches to timer polling of the position. Paint and size messages from the
 * host's window procedure are queued to the builder's dispatcher, which repaints between
 * BeginPaint and EndPaint. Element resizes are passed to the builder synchronously.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using SelleVan.Common.Interop;

namespace SelleVan.Common
{
    /// <summary>
    /// Player that renders video into a hosted window handle.
    /// </summary>
    public class HWndPlayer : BasePlayer
    {
        private const int WM_PAINT = 0x000F;
        private const int WM_SIZING = 0x0214;

        /// <summary>
        /// Field order and marshaling match the Win32 PAINTSTRUCT that BeginPaint fills and
        /// EndPaint reads back, including the 32-byte reserved block.
        /// </summary>
        private struct PAINTSTRUCT
        {
            public IntPtr hdc;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fErase;
            public RECT rcPaint;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fRestore;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fIncUpdate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] rgbReserved;
        }

        /// <summary>
        /// Four ints in the Win32 RECT order; used only as the paint rectangle inside PAINTSTRUCT.
        /// </summary>
        private struct RECT
        {
            private int _Left;
            private int _Top;
            private int _Right;
            private int _Bottom;
        }

        private ControlHost _host = null;

        #region extern static func

        #region api_window

        //BOOLAPI GetWindowRect(
        //  HWND hWnd,         // handle to the window
        //  LPRECT lpRect      // window rectangle
        //); 
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern bool GetWindowRect(
            IntPtr hwnd,
            [Out] DsRect rect
        );

        //BeginPaint( HWND hWnd, LPPAINTSTRUCT lpPaint);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr BeginPaint(IntPtr hwnd, out PAINTSTRUCT lpPaint);

        //EndPaint(HWND hWnd, const PAINTSTRUCT *lpPaint);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool EndPaint(IntPtr hwnd, [In] ref PAINTSTRUCT lpPaint);
        #endregion

        #endregion

        public HWndPlayer()
            : base()
        {
            _host = new ControlHost();
            _host.WndProcEvent += new WndProcHandler(_host_WndProcEvent);            
            base.AddVisualChild(_host);
        }

        /// <summary>
        /// The repaint runs on the builder's dispatcher, so BeginPaint and EndPaint are paired
        /// there. The builder is checked again inside the closure because Uninit may clear it
        /// before the action runs.
        /// </summary>
        private void _host_WndProcEvent(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg == WM_PAINT || msg == 0x05)//0x05:WM_SIZE
            {
                if (_builder != null)
                {
                    _builder.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        PAINTSTRUCT pt;
                        IntPtr handle = BeginPaint(hwnd, out pt);
                        if (_builder != null)
                        {
                            _builder.RepaintVideo(hwnd, handle);
                        }
                       
                        EndPaint(hwnd, ref pt);
                    }));
                }
            }
        }

        protected override void Init()
        {
            base.Init();

            if (_builder == null && _source != null)
            {
                if (_source.Type == PlayBackSourceType.MediaFile)
                {
                    _builder = DirectShowBuilder.CreateHandler<HWndMediaFileBuilder>(true);
                }
                else
                {
                    _builder = DirectShowBuilder.CreateHandler<HWndTimelineBuilder>(true);
                }

                // Pumps layout until the host has created its window; the handle must exist before
                // it is given to the builder.
                while (_host.Handle == IntPtr.Zero)
                {
                    this.UpdateLayout();
                }

                _builder.HWndVideo = _host.Handle;
                _builder.MediaEventHappened += new EventHandler<PlaybackEventArgs>(HandlePlaybackEvent);
            }
            // Set on every Init, even when the builder already existed, because frames drawn into
            // the window report no positions here.
            _isPositionTimer = true;
        }

        protected override void Uninit()
        {
            base.Uninit();            
        }
               
        /// <summary>
        /// The measured size of this element is the target object. 
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override System.Windows.Size MeasureOverride(Size availableSize)
        {
            _host.Measure(availableSize);
            return _host.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _host.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (_builder != null)                
            {
                // Invoke blocks until the builder's thread has moved the video window to the
                // origin with the new size, truncated to whole pixels.
                _builder.Dispatcher.Invoke((Action)(() =>
                {
                    _builder.UpdateHWndPosition(0, 0, (int)sizeInfo.NewSize.Width, (int)sizeInfo.NewSize.Height);
                }));                
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// Index 0 is the host window; larger indexes throw.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index > 0)
            {
                throw new IndexOutOfRangeException();
            }
            return _host;
        }
    }
}
