/*
 * A capture page control that hosts a native window area, forwarding toolbar clicks and window
 * messages to AMCMethods. A page-switch event that involves this page sets isLoad. Loaded then
 * waits for the host handle and registers it with CMD_AddPage, and Unloaded posts CMD_RemovePage.
 * Each switch event permits only one of these.
 */
namespace SelleVan
{
    using SelleVan.Common;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class PageCaptureToHD : UserControl, IToolBarHelper
    {
        private bool isLoad;

        public PageCaptureToHD()
        {
            this.InitializeComponent();
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(new Action<NotifySwitchPageEventArgs>(this.OnSwitchPage));
        }

        /// <summary>
        /// Back moves to the previous page. Undo, Redo and any other unlisted button do nothing.
        /// </summary>
        public void DoButtonClick(ToolBarButtonId buttonId)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Save:
                    AMCMethods.CommandHandler(AMCCommandId.CMD_ToolBar_Save, IntPtr.Zero, IntPtr.Zero);
                    return;

                case ToolBarButtonId.Next:
                    MainWindow.NextPage();
                    return;

                case ToolBarButtonId.Back:
                    MainWindow.PreviousPage();
                    return;

                case ToolBarButtonId.SaveAs:
                    AMCMethods.CommandHandler(AMCCommandId.CMD_ToolBar_SaveAs, IntPtr.Zero, IntPtr.Zero);
                    return;
            }
        }

        /// <summary>
        /// Save is shown but disabled, SaveAs and Back are shown and enabled, and every other
        /// button, Next included, is hidden.
        /// </summary>
        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Save:
                    isShow = true;
                    isEnable = false;
                    return;

                case ToolBarButtonId.SaveAs:
                case ToolBarButtonId.Back:
                    isShow = true;
                    isEnable = true;
                    return;
            }
            isShow = false;
            isEnable = false;
        }

        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            // Arms the flag on both entering and leaving this page.
            if (args.NewPage == ((int) this.PageId))
            {
                this.isLoad = true;
            }
            else if (args.OldPage == ((int) this.PageId))
            {
                this.isLoad = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.isLoad)
            {
                // Clears the flag first, so a second Loaded without a new switch event does not
                // add the page again.
                this.isLoad = false;
                this.ControlHostElement.WndProcEvent += new WndProcHandler(this.control_WndProcEvent);
                // Loops on UpdateLayout until the host window handle exists, since CMD_AddPage
                // needs it.
                while (this.ControlHostElement.Handle == IntPtr.Zero)
                {
                    base.UpdateLayout();
                }
                AMCMethods.CommandHandler(AMCCommandId.CMD_AddPage, this.ControlHostElement.Handle, (IntPtr) (int) this.PageId);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.isLoad)
            {
                this.isLoad = false;
                // Posted to the dispatcher, so the handler detach and CMD_RemovePage run after the
                // unload event returns.
                base.Dispatcher.BeginInvoke(new Action(delegate {
                    this.ControlHostElement.WndProcEvent -= new WndProcHandler(this.control_WndProcEvent);
                    AMCMethods.CommandHandler(AMCCommandId.CMD_RemovePage, (IntPtr) (int) this.PageId, IntPtr.Zero);
                }), new object[0]);
            }
        }

        private void control_WndProcEvent(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            // Passes every hosted-window message straight to AMCMethods.MessageHandler.
            AMCMethods.MessageHandler(hwnd, msg, wParam, lParam);
        }

        public PageId PageId
        {
            get
            {
                return PageId.CaptureToHDPage;
            }
        }
    }
}
