/*
 * Hosts a native window for the menu authoring page and connects it to the AMC command layer.
 * Page-switch notifications arm the isLoad flag. The next Loaded event waits for the host handle,
 * routes its window messages to AMCMethods.MessageHandler and announces ControlCreated. The next
 * Unloaded event removes the routing and announces ControlDestroyed. The toolbar methods report
 * which buttons this page shows and map clicks to AMC commands or page navigation.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan;
using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageMenuAuthoring.xaml
    /// </summary>
    public partial class PageMenuAuthoring : UserControl, IToolBarHelper
    {
        public PageMenuAuthoring()
        {
            InitializeComponent();
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(OnSwitchPage);
        }

        public PageId PageId
        {
            get { return PageId.MenuAuthoringPage; }
        }

        private bool isLoad = false;

        /// <summary>
        /// Arms isLoad both when switching to and away from this page. The first Loaded or Unloaded
        /// event after the switch does the create or destroy work and clears the flag.
        /// </summary>
        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            if (args.NewPage == (int)PageId)
            {
                isLoad = true;
                return;
            }

            if (args.OldPage == (int)PageId)
            {
                isLoad = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoad)
            {
                isLoad = false;

                ControlHostElement.WndProcEvent += control_WndProcEvent;
                // Calls UpdateLayout repeatedly until the host window has a handle, because
                // ControlCreated must receive a real window handle. The UI thread is held in this
                // loop until then.
                while (ControlHostElement.Handle == System.IntPtr.Zero)
                {
                    UpdateLayout();
                }

                // Sends the handle together with the page id; ControlDestroyed later identifies
                // the page by its id alone.
                AMCMethods.CommandHandler(AMCCommandId.ControlCreated, ControlHostElement.Handle, (System.IntPtr)PageId);
            }
        }


        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (isLoad)
            {
                isLoad = false;

                // Queued on the dispatcher, so the routing removal and ControlDestroyed run after
                // this handler returns.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    ControlHostElement.WndProcEvent -= control_WndProcEvent;

                    AMCMethods.CommandHandler(AMCCommandId.ControlDestroyed, (System.IntPtr)PageId, System.IntPtr.Zero);
                }));
            }
        }

        /// <summary>
        /// Forwards every message of the hosted window to the AMC layer unchanged.
        /// </summary>
        private void control_WndProcEvent(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam)
        {
            AMCMethods.MessageHandler(hwnd, msg, wParam, lParam);
        }

        #region IToolBarHelper Members

        /// <summary>
        /// Save As, Back and Next are shown and enabled. Undo, Redo and Save are shown but
        /// disabled. Any other button is hidden and disabled.
        /// </summary>
        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.SaveAs:
                    
                    isEnable = true;
                    isShow = true;
                    break;

                case ToolBarButtonId.Back:
                    isEnable = true;
                    isShow = true;
                    break;

                case ToolBarButtonId.Next:
                    isEnable = true;
                    isShow = true;
                    break;

                case ToolBarButtonId.Undo:
                    
                    isEnable = false;
                    isShow = true;
                    break;

                case ToolBarButtonId.Redo:
                case ToolBarButtonId.Save:
                    isEnable = false;
                    isShow = true;
                    break;

                default:
                    isEnable = false;
                    isShow = false;
                    break;
            }
        }

        /// <summary>
        /// Ids without a case do nothing. Undo and Redo still send their commands when clicked.
        /// </summary>
        public void DoButtonClick(ToolBarButtonId buttonId)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Save:
                    AMCMethods.CommandHandler(AMCCommandId.MainMenuSave, System.IntPtr.Zero, System.IntPtr.Zero);
                    break;

                case ToolBarButtonId.SaveAs:
                    AMCMethods.CommandHandler(AMCCommandId.MainMenuSaveAs, System.IntPtr.Zero, System.IntPtr.Zero);
                    break;

                case ToolBarButtonId.Back:
                    MainWindow.PreviousPage();
                    break;

                case ToolBarButtonId.Next:
                    MainWindow.NextPage();
                    break;

                case ToolBarButtonId.Undo:
                    AMCMethods.CommandHandler(AMCCommandId.MainEditUndo, System.IntPtr.Zero, System.IntPtr.Zero);
                    break;

                case ToolBarButtonId.Redo:
                    AMCMethods.CommandHandler(AMCCommandId.MainEditRedo, System.IntPtr.Zero, System.IntPtr.Zero);
                    break;                
            }
        }

        #endregion
    }
}
