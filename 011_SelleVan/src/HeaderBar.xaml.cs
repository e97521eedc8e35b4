/*
 * The main window's header bar turns app messages about page switches, burning and exporting into
 * menu visibility and two busy flags. It also registers a handler and a can-execute test for each
 * header command. HandleMessage sets isBurning or isExporting from wParam, then calls
 * UpdateHeaderBarCommands, and each composite command re-queries the tests set up in
 * RegisterHeaderBarCommands. Those tests read the same flags and the current page. The static
 * hit-test helpers let a caller tell a click on the header's blank area from one on its buttons or
 * menus.
 */
namespace SelleVan
{
    using Ellemex.Framework.UXLibrary.Controls;
    using Ellemex.Framework.Wpf.UI;
    using Ellemex.Library.Extensions;
    using Ellemex.License;
    using SelleVan.Common;
    using SelleVan.EditingUI;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class HeaderBar : UserControl
    {
        /// <summary>
        /// Set while a WM_APP_EXPORTING or WM_APP_RECORDING_TO_HD message with a nonzero wParam is
        /// in effect. Only the Home and burn-disc-image commands read it.
        /// </summary>
        private bool isExporting = false;
        /// <summary>
        /// Set by WM_APP_BURNING or WM_APP_RECORDING_TO_MEDIA. It disables every registered command
        /// except make cover, KwikMedia and key shortcuts, whose tests return true.
        /// </summary>
        private bool isBurning = false;
        /// <summary>
        /// Message numbers that HandleMessage switches on. Any other number falls to its default
        /// case and is ignored.
        /// </summary>
        private const int WM_APP_BURNING = 0xc39;
        private const int WM_APP_EXPORTING = 0xc3a;
        private const int WM_APP_RECORDING_TO_HD = 0xc3b;
        private const int WM_APP_RECORDING_TO_MEDIA = 0xc3c;
        private const int WM_APP_SWITCHPAGE = 0xc34;

        /// <summary>
        /// Commands are registered once per instance, keyed by this control's hash code.
        /// StateChanged is subscribed only if AppSolution.MainWindow already exists when this
        /// constructor runs.
        /// </summary>
        public HeaderBar()
        {
            this.InitializeComponent();
            this.RegisterHeaderBarCommands();
            if (AppSolution.MainWindow != null)
            {
                AppSolution.MainWindow.StateChanged += new EventHandler(this.MainWindow_StateChanged);
            }
        }

        /// <summary>
        /// Copies whether the main window is maximized into MainWindowHeader.IsMaximized. Minimized
        /// and normal states both count as not maximized.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (AppSolution.MainWindow.WindowState == WindowState.Maximized)
            {
                this.MainWindowHeader.IsMaximized = true;
            }
            else
            {
                this.MainWindowHeader.IsMaximized = false;
            }
        }

        /// <summary>
        /// Clears both flags without raising CanExecuteChanged. Bound commands keep their old
        /// enabled state until UpdateHeaderBarCommands or the next busy message runs.
        /// </summary>
        public void ResetState()
        {
            this.isExporting = false;
            this.isBurning = false;
        }

        /// <summary>
        /// A page switch only changes menu visibility and returns before the command refresh. A
        /// busy message updates a flag, then refreshes the enabled state of every listed command.
        /// </summary>
        public void HandleMessage(int msg, IntPtr wParam, IntPtr lParam)
        {
            switch (msg)
            {
                case WM_APP_SWITCHPAGE:
                    // Only wParam 10 shows the timeline options menu. Every other value collapses
                    // it.
                    if (wParam == new IntPtr(10))
                    {
                        this.menuTimelineOptions.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.menuTimelineOptions.Visibility = Visibility.Collapsed;
                    }
                    // wParam 12, 2 or 3 collapses the recording format menu. Any other value, for
                    // example 5, shows it.
                    if ((wParam == new IntPtr(12)) || (wParam == new IntPtr(2)) || (wParam == new IntPtr(3)))
                    {
                        this.menuRecordingFormatOptions.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.menuRecordingFormatOptions.Visibility = Visibility.Visible;
                    }
                    // Returns instead of breaking, so a page switch alone does not call
                    // UpdateHeaderBarCommands.
                    return;

                case WM_APP_BURNING:
                case WM_APP_RECORDING_TO_MEDIA:
                    // A nonzero wParam marks the operation as running and zero marks it as ended.
                    // Both message kinds write this one flag.
                    this.isBurning = wParam != IntPtr.Zero;
                    if (this.isBurning)
                    {
                        this.menuRecordingFormatOptions.Visibility = Visibility.Collapsed;
                        break;
                    }
                    // After burning stops, the menu comes back only when the current page is not
                    // the export page or either capture page. This matches the page test in
                    // OptionsRecordingFormatCommand.
                    PageId currPage = MainWindow.GetCurrPage();
                    if (((currPage != PageId.ExportPage) && (currPage != PageId.CaptureToHDPage)) && (currPage != PageId.CaptureToMediaPage))
                    {
                        this.menuRecordingFormatOptions.Visibility = Visibility.Visible;
                        break;
                    }
                    this.menuRecordingFormatOptions.Visibility = Visibility.Collapsed;
                    break;

                case WM_APP_EXPORTING:
                case WM_APP_RECORDING_TO_HD:
                    // Same nonzero-means-running rule. Menu visibility is left as it is.
                    this.isExporting = wParam != IntPtr.Zero;
                    break;

                default:
                    return;
            }
            // Reached only from the busy-message cases, through break.
            this.UpdateHeaderBarCommands();
        }

        private void MenuItem_Click_About(object sender, RoutedEventArgs e)
        {
            // Publishes the close-modeless-dialog event first, then shows the About box modally,
            // centered on the main window.
            AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
            new AboutBox { Owner = AppSolution.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }

        private void MenuItem_Click_DownloadContent(object sender, RoutedEventArgs e)
        {
            LicenseHelper.OpenWebLink(WebLinkId.Content_DVD_Video);
        }

        private void MenuItem_Click_KeyboardShortcuts(object sender, RoutedEventArgs e)
        {
            // Opens the same keys dialog as DisplayKeyShortcutsCommand.
            AMCMethods.DialogHandler(AMCDialogId.KeysDlg, IntPtr.Zero, IntPtr.Zero);
        }

        private void MenuItem_Click_EllemexHelp(object sender, RoutedEventArgs e)
        {
            // Sends a synthetic F1 keystroke through Windows Forms SendKeys, so help comes from
            // whatever handles F1 in the focused window. SendWait blocks until the keystroke is
            // processed.
            System.Windows.Forms.SendKeys.SendWait("{F1}");
        }

        private void MenuItem_Click_EllemexManuals(object sender, RoutedEventArgs e)
        {
        }

        private void MenuItem_Click_EllemexOnlineTutorials(object sender, RoutedEventArgs e)
        {
            LicenseHelper.OpenWebLink(WebLinkId.OnlineTutorials_Video);
        }

        private void MenuItem_Click_EllemexOnTheWeb(object sender, RoutedEventArgs e)
        {
            LicenseHelper.OpenWebLink(WebLinkId.Ellemex_On_The_Web);
        }

        /// <summary>
        /// In the preview phase, marks a double-click on a menu item or button, or on anything
        /// inside one, as handled so it stops routing. Double-clicks elsewhere in the header keep
        /// routing.
        /// </summary>
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);
            // If the source is not a DependencyObject, the event is left unhandled.
            DependencyObject source = e.Source as DependencyObject;
            if (source != null)
            {
                MenuItem item = source.TryFindSelfOrAncestor<MenuItem>();
                if (item != null)
                {
                    e.Handled = true;
                }
                else
                {
                    Button button = source.TryFindSelfOrAncestor<Button>();
                    if (button != null)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the visual tree from obj down and returns true when it finds a Button or a MenuItem
        /// (the header's menus) inside a subtree the point hits. The hit test is done on the parent, not on the button itself, so
        /// a miss beside a button can still count.
        /// </summary>
        public static bool IsMouseOverButtons(Point pt, object obj)
        {
            // If the point misses obj, its subtree is not searched.
            if (!IsMouseOverControl(pt, obj))
            {
                return false;
            }
            Visual visual = obj as Visual;
            if (visual == null)
            {
                return false;
            }
            int childrenCount = VisualTreeHelper.GetChildrenCount(visual);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);
                // A matching child is not descended into. Any other child recurses, which
                // hit-tests that child before looking deeper.
                if (child is Button || child is MenuItem)
                {
                    return true;
                }
                if (IsMouseOverButtons(pt, child))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Converts the screen point into obj's own coordinates and hit-tests there; non-Visual
        /// input returns false. PointFromScreen throws if the visual is not connected to a
        /// presentation source.
        /// </summary>
        public static bool IsMouseOverControl(Point pt, object obj)
        {
            Visual visual = obj as Visual;
            if (visual == null)
            {
                return false;
            }
            if (VisualTreeHelper.HitTest(visual, visual.PointFromScreen(pt)) != null)
            {
                return true;
            }
            return false;
        }

        public static bool IsMouseOverWindowHeader(Point pt, object obj)
        {
            // True on the header's blank area, where the point hits obj but none of its buttons or
            // menus. The point is hit-tested against obj twice: once here and once at the top of
            // IsMouseOverButtons.
            return (IsMouseOverControl(pt, obj) && !IsMouseOverButtons(pt, obj));
        }

        /// <summary>
        /// Each lambda captures this instance, so the can-execute tests read this control's own
        /// flags. The key passed to RegisterOnlyCommand is this control's hash code.
        /// </summary>
        private void RegisterHeaderBarCommands()
        {
            HeaderBarCommands.HomeButtonCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                // On the editing page, SyncToTitle runs before the command goes to AMCMethods. If
                // the page is not a PageEditing, the sync is skipped.
                if (MainWindow.GetCurrPage() == PageId.EditingPage)
                {
                    PageEditing storage = MainWindow.GetPage(PageId.EditingPage) as PageEditing;
                    if (storage != null)
                    {
                        storage.SyncToTitle();
                    }
                }
                AMCMethods.CommandHandler(AMCCommandId.CMD_EditingPageHome, IntPtr.Zero, IntPtr.Zero);
            }, delegate (object param) {
                // Home is disabled while either exporting or burning is in progress.
                return !this.isExporting && !this.isBurning;
            }));
            HeaderBarCommands.ToolsDiscInfoCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                AMCMethods.DialogHandler(AMCDialogId.DiscInfoDlg, IntPtr.Zero, IntPtr.Zero);
            }, param => !this.isBurning));
            HeaderBarCommands.ToolsEraseDiscCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                AMCMethods.DialogHandler(AMCDialogId.EraseDiscDlg, IntPtr.Zero, IntPtr.Zero);
            }, param => !this.isBurning));
            HeaderBarCommands.ToolsFinalizeDiscCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                AMCMethods.DialogHandler(AMCDialogId.FinalizeDiscDlg, IntPtr.Zero, IntPtr.Zero);
            }, param => !this.isBurning));
            HeaderBarCommands.ToolsMakeCoverCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                // Tracks an event before opening the cover dialog. This command is always enabled.
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Use Cover Designer", "General", "Home screen");
                AMCMethods.DialogHandler(AMCDialogId.MakeCoverDlg, IntPtr.Zero, IntPtr.Zero);
            }, param => true));
            HeaderBarCommands.ToolsKwikMediaCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                AMCMethods.DialogHandler(AMCDialogId.KwikMediaDlg, IntPtr.Zero, IntPtr.Zero);
            }, param => true));
            HeaderBarCommands.ToolsBurnDiscImageCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                // Same sync-then-dispatch order as the Home command.
                if (MainWindow.GetCurrPage() == PageId.EditingPage)
                {
                    PageEditing storage = MainWindow.GetPage(PageId.EditingPage) as PageEditing;
                    if (storage != null)
                    {
                        storage.SyncToTitle();
                    }
                }
                AMCMethods.CommandHandler(AMCCommandId.CMD_EditingPageBurnDisc, IntPtr.Zero, IntPtr.Zero);
            }, delegate (object param) {
                return !this.isExporting && !this.isBurning;
            }));
            HeaderBarCommands.OptionsAppSettingsCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
                new ApplicationSettingDlg().ShowDialog();
                // The as-cast result is used directly, so Application.Current.MainWindow must be a
                // MainWindow here. It is notified after the modal dialog closes, whatever the
                // dialog result.
                MainWindow main = System.Windows.Application.Current.MainWindow as MainWindow;
                main.NotifyConfigurationChanged();
            }, param => !this.isBurning));
            GeneralCommands.TimelineSettingCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                TimelineSettingHelper.ChangeMovieOption();
            }, param => !this.isBurning));
            HeaderBarCommands.OptionsRecordingFormatCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                AMCMethods.DialogHandler(AMCDialogId.RecordingFormatDlg, IntPtr.Zero, IntPtr.Zero);
            }, delegate (object param) {
                PageId currPage = MainWindow.GetCurrPage();
                // For example, on the export page this returns false even when nothing is burning.
                return ((((currPage != PageId.ExportPage) && (currPage != PageId.CaptureToHDPage)) && (currPage != PageId.CaptureToMediaPage)) && !this.isBurning);
            }));
            HeaderBarCommands.DisplayKeyShortcutsCommand.RegisterOnlyCommand(base.GetHashCode(), new DelegateCommand<object>(param => {
                AMCMethods.DialogHandler(AMCDialogId.KeysDlg, IntPtr.Zero, IntPtr.Zero);
            }, param => true));
        }

        /// <summary>
        /// Makes each listed command re-query its can-execute test. DisplayKeyShortcutsCommand is
        /// not listed, and its test always returns true.
        /// </summary>
        public void UpdateHeaderBarCommands()
        {
            HeaderBarCommands.HomeButtonCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsDiscInfoCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsEraseDiscCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsFinalizeDiscCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsMakeCoverCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsKwikMediaCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsBurnDiscImageCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.OptionsAppSettingsCommand.RaiseCanExecuteChanged();
            GeneralCommands.TimelineSettingCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.OptionsRecordingFormatCommand.RaiseCanExecuteChanged();
        }
    }
}
