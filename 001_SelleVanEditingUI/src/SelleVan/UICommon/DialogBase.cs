/*
 * Serves as the base window for dialogs. A constructor makes the window the owner of a native
 * handle, which by default is the editing main window. When the native window is created, the
 * dialog is recentred over that owner in device-independent units, and EditingDialogShowedEvent is
 * published. OnApplyTemplate connects the template's title bar for dragging and its close button,
 * and OnClose closes the dialog and then returns focus to the owner.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using SelleVan.Editing;
using SelleVan.Editing.Interface;
using SelleVan.EditingUI;
using SelleVan.Utilities;
using SelleVan.Common;
namespace SelleVan.UICommon
{
    /// <summary>
    /// base class for dialogs, provides a draggable title bar, a close button
    /// and brings the owner window back when closed. 
    /// </summary>
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_TitleBar", Type = typeof(Grid))]
    public class DialogBase : Window
    {
        #region Properties
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsCloseButtonVisibleProperty 
            = DependencyProperty.Register(
            "IsCloseButtonVisible",
            typeof(bool),
            typeof(DialogBase),
            new UIPropertyMetadata(true));

        public bool IsCloseButtonVisible
        {
            get { return (bool)GetValue(IsCloseButtonVisibleProperty); }
            set { SetValue(IsCloseButtonVisibleProperty, value); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Used only by OnClose to raise a native owner window; the returned value is ignored.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern int SetForegroundWindow(System.IntPtr hWnd);

        public DialogBase()
            : this(EditingWrapper.MainWindow)
        {

        }

        // the owner window handle, used to bring owner window back to top when
        // this dialog is closed. 
        // if it's 0, will not bring owner window back.
        private IntPtr _ownerWindow = IntPtr.Zero;   

        /// <summary>
        /// A zero owner leaves the window without a native owner, and in that case neither the
        /// recentring nor the foreground restore happens.
        /// </summary>
        public DialogBase(IntPtr owner, WindowStartupLocation startUpLocation = WindowStartupLocation.CenterOwner)
        {
            WindowStartupLocation startLocation = startUpLocation;
            // Makes the default style keyed on DialogBase apply to subclasses too, which the
            // template parts depend on.
            this.DefaultStyleKey = typeof(DialogBase);

            if (owner != IntPtr.Zero)
            {
                _ownerWindow = owner;
                WindowInteropHelper helper = new WindowInteropHelper(this); 
                helper.Owner = _ownerWindow;
            }
            this.SourceInitialized += DialogBase_SourceInitialized;

            // When a native owner is set, the handler later switches this to Manual so that its
            // own placement takes effect.
            this.WindowStartupLocation = startLocation;
        }
        #endregion

        #region Private Methods

        private void DialogBase_SourceInitialized(object sender, EventArgs e)
        {
            if (_ownerWindow != IntPtr.Zero)
            {
                //to adjust the dialog position to the middle of owner window, if we want a modal dialog.

                NativeMethods.tagRECT ownerRect;
                // GetWindowRect reports the owner's rectangle in physical screen pixels.
                NativeMethods.GetWindowRect(_ownerWindow, out ownerRect);

                int left = ownerRect.left;
                int width = ownerRect.right - ownerRect.left;
                int top = ownerRect.top;
                int height = ownerRect.bottom - ownerRect.top;

                // to get Matrix to convert pixel to DIP.
                WindowInteropHelper helper = new WindowInteropHelper(this);
                HwndSource source = HwndSource.FromHwnd(helper.Handle);
                // Without an HwndSource the pixels cannot be converted, so both the positioning
                // and the event publishing are skipped.
                if (source == null)
                {
                    return;
                }

                // TransformFromDevice maps device pixels to DIPs; at 150% scaling, an owner 1500
                // px wide becomes 1000 DIP.
                Matrix dip2Pixel = source.CompositionTarget.TransformFromDevice;

                // get the owner size and position.
                Point ownerSize = dip2Pixel.Transform(new Point(width, height));
                Point ownerPos = dip2Pixel.Transform(new Point(left, top));
                
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                // Centres the dialog: for an owner at 100 that is 1000 wide and a dialog 400 wide,
                // Left = 100 + (1000 - 400) / 2 = 400.
                this.Left = ownerPos.X + (ownerSize.X - this.ActualWidth) / 2;
                this.Top = ownerPos.Y + (ownerSize.Y - this.ActualHeight) / 2;
            }

            // The cast requires the event registered for EditingDialogShowedEvent to be a
            // CompositeWpfEvent of these arguments.
            CompositeWpfEvent<EditingDialogShowedEventArgs> showDialogEvent = (CompositeWpfEvent<EditingDialogShowedEventArgs>)EditingSolution.GetEvent<EditingDialogShowedEvent>();
            showDialogEvent.Publish(new EditingDialogShowedEventArgs(this, false));

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_titleBar != null)
            {
                // Handlers are detached from the parts of any previous template first, so that
                // reapplying the template does not subscribe twice.
                _titleBar.MouseLeftButtonDown -= TitleBar_MouseLeftButtonDown;
            }
            // If the part is missing or has a different type, the result is null and dragging is
            // not available.
            _titleBar = GetTemplateChild("PART_TitleBar") as Grid;
            if (_titleBar != null)
            {
                _titleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            }

            if (_closeButton != null)
            {
                _closeButton.Click -= CloseButton_Click;
            }
            _closeButton = GetTemplateChild("PART_CloseButton") as Button;
            if (_closeButton != null)
            {
                _closeButton.Click += CloseButton_Click;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            OnClose();
        }

        private void TitleBar_MouseLeftButtonDown(
            object sender,
            MouseButtonEventArgs e)
        {
            // DragMove must run while the left mouse button is pressed, which this
            // MouseLeftButtonDown handler ensures.
            DragMove();
        }

        protected virtual void OnClose()
        {
            // The dialog is closed first and only then is the owner activated, so focus ends on
            // the owner rather than returning to the closing dialog.
            Close();
            if (_ownerWindow != IntPtr.Zero)
            {
                SetForegroundWindow(_ownerWindow);
            }
            else if(this.Owner != null)
            {
                // This fallback applies only when no native handle was given but a WPF Owner was
                // set.
                this.Owner.Activate();
            }
           
        }
        #endregion

        private Grid _titleBar;
        private Button _closeButton;
    }
}
