/*
 * Hosts a native child window inside WPF layout by building an HwndSource at a fixed logical size
 * of 160 by 120, scaled to device pixels. RGNRect clips that window to a rectangle through a
 * native window region, and SetSize resizes the native window and the WPF element together.
 * Visibility changes switch the window between full and zero alpha through layered-window
 * attributes. _source exists only between BuildWindowCore and DestroyWindowCore, so every member
 * that touches _source.Handle needs the window to have been built.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
	public sealed class AssetPlayer : HwndHost
    {
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            HwndSourceParameters parameters = new HwndSourceParameters("Asset player");
            parameters.ParentWindow = hwndParent.Handle;
            parameters.WindowStyle = 1342177280;

            double width = PlayerWidth;
            double height = PlayerHeight;
            // M11 and M22 are device pixels per device-independent unit, so at 144 DPI both are
            // 1.5 and the 160 by 120 player becomes 240 by 180 pixels.
            Matrix transformToDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            double scaledPlayerWidthX = transformToDevice.M11;
            double scaledPlayerHeightY = transformToDevice.M22;
            // A zero scale factor would collapse the window, so the unscaled logical size is kept
            // instead.
            if (scaledPlayerWidthX != 0 && scaledPlayerHeightY != 0)
            {
                width *= scaledPlayerWidthX;
                height *= scaledPlayerHeightY;
            }

            // The casts truncate fractional pixels, so 160 at a scale of 1.25 gives exactly 200,
            // while 1.3 gives 208.
            parameters.SetSize(
                (int)width,
                (int)height
            );
            _source = new HwndSource(parameters);
            // The handler is attached only once the native window exists, because it acts on the
            // hosted window.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(AssetPlayer_IsVisibleChanged);
            // HwndHost parents and tracks the window through this handle.
            return new HandleRef(null, _source.Handle);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // Disposing the source destroys the child window; clearing the field makes later
            // handle use fail rather than reach a destroyed window.
            _source.Dispose();
            _source = null;
        }

        // Gets/sets the maximum region of the AssetPlayer.
        public tagRECT RGNRect
        {
            get
            {
                return _rect;
            }

            set
            {
                // Assigning an identical rectangle does no native work; because _rect starts all
                // zero, assigning an all-zero rectangle first never creates a region.
                if (value.left != _rect.left || value.right != _rect.right ||
                    value.top != _rect.top || value.bottom != _rect.bottom)
                {
                    _rect = value;
                    UpdateRgn();
                }
            }
        }

        // update the RGN according to _rect.
        private void UpdateRgn()
        {
            int x1 = _rect.left;
            int y1 = _rect.top;
            int x2 = _rect.right;
            int y2 = _rect.bottom;

            // The same device scaling as in BuildWindowCore, so the region matches the pixel size
            // of the window: (10,10,170,130) at 1.25 becomes (12,12,212,162).
            Matrix transformToDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            double scaledRectX = transformToDevice.M11;
            double scaledRectY = transformToDevice.M22;
            if (scaledRectX != 0 && scaledRectY != 0)
            {
                x1 = (int)(x1 * scaledRectX);
                x2 = (int)(x2 * scaledRectX);
                y1 = (int)(y1 * scaledRectY);
                y2 = (int)(y2 * scaledRectY);
            }

            IntPtr newRgn = NativeMethods.CreateRectRgn(x1, y1, x2, y2);
            // Region coordinates are relative to the window, and passing true redraws it at once;
            // after a successful call the system owns the region, so it is not deleted here.
            NativeMethods.SetWindowRgn(_source.Handle, newRgn, true);
        }


        internal void SetSize(int width, int height)
        {
            // The given width and height are used unscaled, both as native pixels and as WPF
            // device-independent units.
            NativeMethods.SetWindowPos(_source.Handle, IntPtr.Zero, 0, 0, width, height, 0x0006);
            this.Width = width;
            this.Height = height;
        }

        private void AssetPlayer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            // Only a hidden-to-shown transition triggers repositioning; hiding does nothing here.
            if (newValue && !oldValue)
            {
                UpdateWindowPos();
            }
        }


        public AssetPlayer()
        {

        }

        // Check to see if we can make the windows opacity.  Return true if 
        // we can, and false if we can't.
        // Also, set the alpha amount according to the value passed.
        private bool TryMakeOpacity(double value)
        {
            // value is treated as a fraction from 0 to 1 and cast to a byte alpha after
            // multiplying by 255, so 0.5 gives 127.
            int hwndExStyle = 0;

            // Check the current style
            hwndExStyle = NativeMethods.GetWindowLongW(_source.Handle, -20 /*GWL_EXSTYLE*/);

            // Add the WS_EX_LAYERED and WS_EX_NOACTIVATE flags
            hwndExStyle = hwndExStyle | 0x00080000 | 0x08000000;

            // Set the new style
            NativeMethods.SetWindowLongW(_source.Handle, -20 /*GWL_EXSTYLE*/, hwndExStyle);

            // Set the opacity
            return NativeMethods.SetLayeredWindowAttributes(
                    _source.Handle,
                    0 /*crKey*/,
                    (byte)(255.0 * value),
                    2 /*LWA_ALPHA*/
                    );
        }


        #region Dependency Properties

        /// <summary>
        /// Static property-change callback; senders of any other type are ignored, and the result
        /// of TryMakeOpacity is discarded.
        /// </summary>
        private static void OnIsVisibleValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AssetPlayer assetPlayer = sender as AssetPlayer;

            if (assetPlayer == null)
            {
                return;
            }

            // Get the original state and new state.
            bool oldIsVisibleVal = (bool)e.OldValue;
            bool newIsVisibleVal = (bool)e.NewValue;

            // Change the opacity of the asset player.
            if (newIsVisibleVal && !oldIsVisibleVal)
            {
                assetPlayer.TryMakeOpacity(1.0);
            }
            else if (!newIsVisibleVal)
            {
                if (oldIsVisibleVal)
                {
                    // Making the window fully transparent, rather than hiding it, keeps the native
                    // window in place.
                    assetPlayer.TryMakeOpacity(0.0);
                }
            }
        }

        #endregion Dependency Properties

        /// <summary>
        /// Logical size in device-independent units, before DPI scaling in BuildWindowCore.
        /// </summary>
        private const int PlayerWidth = 160;
        private const int PlayerHeight = 120;
        private tagRECT _rect = new tagRECT() { left = 0, right = 0, top = 0, bottom = 0 }; 
        

        // child HWND we host
        private System.Windows.Interop.HwndSource _source;
    }
}
