using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Dialogs;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.DragDrop;
using Ellemex.Recode.ViewModels;
using Ellemex.Recode.Views.ViewHelper;

namespace Ellemex.Recode
{
    /// <summary>
    /// The main window: shows the current view of the master view model, starts and ends the job
    /// stack with the window, feeds device changes to the DeviceDetector and receives the
    /// hand-over of a second instance.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Raised once the main window has loaded and the master view model has loaded its jobs.
        /// </summary>
        public static event EventHandler LoadingCompleted = delegate { };

        public MainWindow()
        {
            InitializeComponent();
            DataContext = Locator.Instance.MasterVM;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            DeviceDetector.HandleMessage(msg, wParam, lParam);

            if (msg == NativeMethods.WM_COPYDATA)
            {
                NativeMethods.COPYDATASTRUCT data = (NativeMethods.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(NativeMethods.COPYDATASTRUCT));
                string path = data.lpData == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(data.lpData);
                LaunchInfoManager.Instance.ReceiveHandOver(path);
                handled = true;
            }
            return IntPtr.Zero;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Locator.Instance.MasterVM.OnAppLoaded();
            LoadingCompleted(this, EventArgs.Empty);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Locator.Instance.MasterVM.OnAppClosing();
        }

        /// <summary>
        /// Files dropped on the window go to the job list shown (the drop handler imports them); on
        /// Home they are scanned and go to the job list of their media type, as the home tasks do.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            IItemsControlDropHandler handler = new JobListDropHandler();
            if (handler.OnQueryDragDropEffects(e.Data) != DragDropEffects.None)
            {
                HomeVM home = Locator.Instance.MasterVM.CurrentViewModel as HomeVM;
                if (home != null)
                {
                    home.ImportMedia(MediaSourceType.Any, e.Data.GetData(DataFormats.FileDrop, true) as string[]);
                }
                else
                {
                    handler.OnDrop(e.Data, -1);
                }
                e.Handled = true;
            }
        }

        private void btnOptions_Click(object sender, RoutedEventArgs e)
        {
            OptionsDlg dlg = new OptionsDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
        }
    }
}
