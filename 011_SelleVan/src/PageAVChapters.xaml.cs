/*
 * A page control that hosts a native window area, forwarding toolbar clicks and window messages to
 * AMCMethods. A page-switch event that involves this page arms isLoad. The next Loaded then waits
 * for the host handle and passes it with the page id to CMD_AddPage, and the next Unloaded posts
 * CMD_RemovePage. Without a matching switch event, loading and unloading do nothing.
 */
namespace SelleVan
{
    using SelleVan.Common;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class PageAVChapters : UserControl, IToolBarHelper
    {
        /// <summary>
        /// Armed by OnSwitchPage and cleared by whichever of Loaded or Unloaded runs next. One
        /// switch event allows at most one add or remove.
        /// </summary>
        private bool isLoad;

        public PageAVChapters()
        {
            this.InitializeComponent();
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(new Action<NotifySwitchPageEventArgs>(this.OnSwitchPage));
        }

        /// <summary>
        /// Buttons not listed here, such as Back, do nothing.
        /// </summary>
        public void DoButtonClick(ToolBarButtonId buttonId)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Save:
                    AMCMethods.CommandHandler(AMCCommandId.CMD_ToolBar_Save, IntPtr.Zero, IntPtr.Zero);
                    break;

                case ToolBarButtonId.SaveAs:
                    AMCMethods.CommandHandler(AMCCommandId.CMD_ToolBar_SaveAs, IntPtr.Zero, IntPtr.Zero);
                    break;

                case ToolBarButtonId.Undo:
                    AMCMethods.CommandHandler(AMCCommandId.CMD_ToolBar_Undo, IntPtr.Zero, IntPtr.Zero);
                    break;

                case ToolBarButtonId.Redo:
                    AMCMethods.CommandHandler(AMCCommandId.CMD_ToolBar_Redo, IntPtr.Zero, IntPtr.Zero);
                    break;

                case ToolBarButtonId.Next:
                    MainWindow.NextPage();
                    break;
            }
        }

        /// <summary>
        /// Save, Undo and Redo start shown but disabled, and SaveAs and Next start shown and
        /// enabled. Any other button is hidden.
        /// </summary>
        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Save:
                case ToolBarButtonId.Undo:
                case ToolBarButtonId.Redo:
                    isShow = true;
                    isEnable = false;
                    break;

                case ToolBarButtonId.SaveAs:
                case ToolBarButtonId.Next:
                    isShow = true;
                    isEnable = true;
                    break;

                default:
                    isShow = false;
                    isEnable = false;
                    break;
            }
        }

        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            // Arms the same flag whether this page is being entered or left.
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
                this.isLoad = false;
                this.ControlHostElement.WndProcEvent += new WndProcHandler(this.control_WndProcEvent);
                // Forces layout passes until the host element has a window handle, because
                // CMD_AddPage is passed that handle.
                while (this.ControlHostElement.Handle == IntPtr.Zero)
                {
                    base.UpdateLayout();
                }
                // The page id is cast to int and then to IntPtr so it fits the second parameter
                // slot.
                AMCMethods.CommandHandler(AMCCommandId.CMD_AddPage, this.ControlHostElement.Handle, (IntPtr) (int) this.PageId);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.isLoad)
            {
                this.isLoad = false;
                // Removal is posted to the dispatcher instead of running inline, so it happens
                // after the current unload processing. The message handler is detached in the same
                // posted call.
                base.Dispatcher.BeginInvoke(new Action(delegate {
                    this.ControlHostElement.WndProcEvent -= new WndProcHandler(this.control_WndProcEvent);
                    // Here the page id goes in the first slot, unlike CMD_AddPage, where the
                    // handle comes first.
                    AMCMethods.CommandHandler(AMCCommandId.CMD_RemovePage, (IntPtr) (int) this.PageId, IntPtr.Zero);
                }), new object[0]);
            }
        }

        private void control_WndProcEvent(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            // Passes every message from the hosted window on unchanged.
            AMCMethods.MessageHandler(hwnd, msg, wParam, lParam);
        }

        public PageId PageId
        {
            get
            {
                return PageId.AVChaptersPage;
            }
        }
    }
}
