/*
 * Hosts the application's main window and routes messages between its pages and a native command
 * layer reached through AMCMethods. The constructor builds the pages once and keeps them in a
 * dictionary by PageId. SwitchPage shows one page at a time, in either the editing border or the
 * general page border. A hook added in OnSourceInitialized sees every window message: it draws the
 * custom frame, answers private messages from the native side (page switches, titles, tray, recent
 * and autosaved projects), and forwards each message to the header, the toolbar and AMCMethods.
 * Startup restores the saved placement and decides which project to open; closing asks the native
 * side for consent and then saves the placement.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Controls.Primitives;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using SelleVan.EditingUI;
using SelleVan.NVResources;
using SelleVan.Common;
using SelleVan.AssetsManager;
using Ellemex.Framework.Wpf.UI;

namespace SelleVan
{
	/// <summary>
	/// SelleVan Main Window.
	/// </summary>
    public partial class MainWindow : Window
	{
		#region constant
		/// <summary>
		/// Draggable Border size
		/// </summary>
		const int BORDER_SIZE = 5;
        /// <summary>
        /// Size in pixels of the square corner zones used by hit testing and by the square
        /// bottom-right corner of the window region; edge zones use the smaller BORDER_SIZE.
        /// </summary>
        const int CORNER_SIZE = 10;

        // Main application window center <-> page control
        const int WM_SWITCHPAGE = 0x0C00 + 0x34;            // wparam: NextPage ; lparam: Null
        const int WM_UPDATETITLE = 0x0C00 + 0x35;           // wparam: NewTitle
        const int WM_APPEXIT = 0x0C00 + 0x36;               // wparam: null; lparam: null
        const int WM_RESETSTARTMENU = 0x0C00 + 0x37;        // wparam: null ; lparam: null
        const int WM_NEROAPIINITED = 0x0C00 + 0x38;         // wparam: null ; lparam: null
        const int WM_HIDE_IN_TRAY = 0x0C00 + 0x3D;          // wparam: null ; lparam: null
        const int WM_RESTORE_FROM_TRAY = 0x0C00 + 0x3E;     // wparam: null ; lparam: null
        /// <summary>
        /// wParam carries a Unicode string pointer with the project path; the handler adds it to
        /// the recent list and may make it the auto-load project.
        /// </summary>
        const int WM_RECENT_PROJECT = 0x0C00 + 0x3F;
        /// <summary>
        /// wParam and lParam each carry a Unicode string pointer, both passed to the auto saver.
        /// </summary>
        const int WM_NEWAUTOSAVEPROJECT = 0x0C00 + 0x40;
        const int WM_PRE_SHUTDOWN_PC = 0x0C00 + 0x41;       // wparam: null ; lparam: null
        const int WM_SYNCTOTITLE = 0x0C00 + 0x42;           // wparam: null ; lparam: null
        const int WM_OPEN_MEDIAFILE_EXTERNALLY = 0x0C00 + 0x43; // wparam[in]: string array memory handle (UNICODE); lparam: null

        #endregion

		#region Win32 constants

		/// <summary>
		/// wParam values of WM_DEVICECHANGE; these are the only two device events that refresh the
		/// start page menus.
		/// </summary>
		const uint DBT_DEVICEARRIVAL = 0x8000;
		const uint DBT_DEVICEREMOVECOMPLETE = 0x8004;

		const int WM_ACTIVATEAPP = 0x001C;
		const int WM_NCCALCSIZE = 0x0083;
		const int WM_NCACTIVATE = 0x0086;
		/// <summary>
		/// wParam value of WM_POWERBROADCAST that triggers the battery check.
		/// </summary>
		const int PBT_APMPOWERSTATUSCHANGE = 0x000A;
		const int WS_MAXIMIZEBOX = 0x00010000;
		const int SW_HIDE = 0;
		const int SW_SHOW = 5;

		#endregion

		#region Class data


		/// <summary>
		/// The HwndSource for the main SelleVan window.
		/// </summary>
		private HwndSource messageSource;
		/// <summary>
		/// The shadow window.
		/// </summary>
		private ShadowWindow shadowWindow;
		/// <summary>
		/// Page
		/// </summary>
		private Dictionary<PageId, UIElement> pages = new Dictionary<PageId, UIElement>(10);
        /// <summary>
        /// lastPage is the page shown before currentPage. startupPage holds the first page
        /// requested through WM_SWITCHPAGE and stays None until one arrives, which tells
        /// Window_Loaded whether to fall back to the start page.
        /// </summary>
        private PageId lastPage;
		private PageId currentPage;
        private PageId startupPage;
		#endregion

		#region ProjectTitle
		/// <summary>
		/// Project Title
		/// </summary>
		public static readonly DependencyProperty ProjectTitleProperty = DependencyProperty.Register(
			"ProjectTitle",
			typeof( string ),
			typeof( MainWindow ),
			new UIPropertyMetadata() );

		/// <summary>
		/// Backing property for the project name set by WM_UPDATETITLE; it is reachable from
		/// bindings because the window is its own DataContext.
		/// </summary>
		public string ProjectTitle
		{
			set { SetValue( ProjectTitleProperty, value ); }
			get { return (string)GetValue( ProjectTitleProperty ); }
		}

        /// <summary>
        /// Runs the periodic project autosave. It is started in Window_Loaded, changed in
        /// NotifyConfigurationChanged and stopped on Unloaded.
        /// </summary>
        private ProjectAutoSaver _projectAutoSaver = new ProjectAutoSaver();

        /// <summary>
        /// Static event, raised once the window has loaded and the dispatcher reaches SystemIdle
        /// priority, so listeners run after the first layout and render.
        /// </summary>
        public static event EventHandler LoadingCompleted;

		#endregion
        
        /// <summary>
        /// Keeps the on-battery warning to one per run of the window, however many power broadcasts
        /// follow.
        /// </summary>
        private bool _batteryMsgReported;

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public MainWindow()
		{

            // Set before InitializeComponent, so bindings declared in the XAML resolve against
            // this window's own properties.
            DataContext = this;

            InitializeComponent();

            // When the application start failed, the window stays bare: no saved placement, no
            // load handlers and no pages. Later lookups in the empty pages dictionary would
            // therefore find nothing.
            if ((System.Windows.Application.Current as App).IsFailed)
            {
                return;
            }

			// Must run before the window is shown, because it sets Left, Top, Width, Height and
			// WindowStartupLocation.
			RestoreWindowPlacement();

			Loaded += Window_Loaded;
			Unloaded += Window_Unloaded;
			SizeChanged += Window_SizeChanged;

			// The page instances are created once here and reused for the life of the window;
			// SwitchPage only swaps which one is attached to a border.
			CreatePages();
		}

		/// <summary>
		/// Twelve pages, one per PageId except None. GetPage and SwitchPage look pages up by these
		/// keys, so a PageId added elsewhere also needs an entry here.
		/// </summary>
		private void CreatePages()
		{
			pages.Add( PageId.StartPage, new PageStart() );
			pages.Add( PageId.ContentPage, new PageContent() );
			pages.Add( PageId.EditingPage, new PageEditing() );
			pages.Add( PageId.ExportPage, new PageExport() );
			pages.Add( PageId.MenuAuthoringPage, new PageMenuAuthoring() );
			pages.Add( PageId.PreviewPage, new PagePreview() );
			pages.Add( PageId.RecordSetupPage, new PageRecordSetup() );
			pages.Add( PageId.RecordPage, new PageRecord() );
			pages.Add( PageId.CaptureToHDPage, new PageCaptureToHD() );
			pages.Add( PageId.CaptureToMediaPage, new PageCaptureToMedia() );
            pages.Add(PageId.AVChaptersPage, new PageAVChapters());
            pages.Add(PageId.PVRChaptersPage, new PagePVRChapters());
		}

		/// <summary>
		/// Disposes a ControlHost found under each page, so any native content hosted there is
		/// released when the window closes. The pages themselves stay in the dictionary.
		/// </summary>
		private void ClearPages()
		{
			foreach ( var pair in pages )
			{
                var host = (pair.Value as FrameworkElement).FindChildByType(typeof(Common.ControlHost)) as Common.ControlHost;
                if ( host != null )
                {
                    host.Dispose();
                }
			}
		}

		/// <summary>
		/// Startup sequence after layout. It tells the native layer the window is available, fixes
		/// the window style, loads the recent projects, and picks either a plain border (before
		/// Vista) or a shadow window (composition on). It then queues the LoadingCompleted event
		/// and the project auto-open on the dispatcher, checks AC power, starts autosave and brings
		/// the window to the front.
		/// </summary>
		private void Window_Loaded( object sender, RoutedEventArgs e )
		{
            // OriginalAvailable
            // OriginalAvailable

            AMCMethods.CommandHandler(AMCCommandId.OriginalAvailable, IntPtr.Zero, IntPtr.Zero);

			// The HwndSource exists by now, so the style bits can be applied.
			SetWindowStyleAndRendering();

            SingletonObject<RecentProjectsManager>.Instance.Load();

            // Before Vista, no shadow window is created; the visible border and the 1-pixel side
            // margins outline the window instead.
            if ( !App.IsOSVistaOrHigher )
			{
				this.applicationBorder.Visibility = Visibility.Visible;
                this.mainContent.Margin = new Thickness(1, 0, 1, 0);
			}
			else
            {
                if ( DwmHelper.IsCompositionEnabled )
                {
				    this.shadowWindow = new ShadowWindow();
				    this.shadowWindow.Show( this );
                }
			}

			// Leave time for UI to draw
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle , new Action(() =>
			{
                // The window may have been unloaded before the idle callback runs; in that case
                // the event is not raised.
                if (this.IsLoaded == false)
                {
                    return;
                }

                if (LoadingCompleted != null)
                {
                    LoadingCompleted(this, e);
                }
            }));

            LicenseHelper.InitAdvSession();

            // A WM_SWITCHPAGE that arrived before Loaded has already set startupPage, and then the
            // start page is not forced over it.
            if ( startupPage == PageId.None )
			{
				SwitchPage( PageId.StartPage );
			}

            // Runs at Render priority after Loaded, so the first page is on screen before any
            // dialog or file open begins.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                string file = string.Empty;

                // The values are read first and the configuration is then reset and saved at once.
                // IsExitNormally stays false until WM_PRE_SHUTDOWN_PC sets it again, so an exit
                // that skips that message is seen as abnormal on the next start.
                bool normalExit = AppSolution.Configuration.Projects.IsExitNormally;

                string autoLoadFile = AppSolution.Configuration.Projects.AutoLoadProject;

                string autoSaveProject = AppSolution.Configuration.Projects.DocPathNameForAutoSave;
                string lastProject = AppSolution.Configuration.Projects.LastAutoSavedProject;

                AppSolution.Configuration.Projects.LastAutoSavedProject = string.Empty;
                AppSolution.Configuration.Projects.IsExitNormally = false;
                if (!normalExit)
                {
                    // After an abnormal exit the auto-load entry is cleared in the configuration,
                    // but the local autoLoadFile still holds the old value and can still be chosen
                    // below when the user declines recovery.
                    AppSolution.Configuration.Projects.AutoLoadProject = string.Empty;
                }
                AppSolution.Configuration.Save();

                // Cases: abnormal exit with an autosaved project asks the user. Yes joins the
                // autosaved path and the autosave document path with CRLF into one string. No
                // falls back to auto-load if it is enabled. An abnormal exit without an autosaved
                // project leaves file empty. A normal exit uses auto-load when enabled.
                if (!normalExit)
                {
                    if (!string.IsNullOrEmpty(lastProject))
                    {
                        var res = EditingUI.MessageBox.Show(new StackPanel { Children = { new TextBlock { Text = Strings.StartPageAskLoadLastSavedProject, TextWrapping = TextWrapping.Wrap } } }, Strings.EditingUIDialogSelleVan, MessageBoxButtons.Yes | MessageBoxButtons.No, MessageBoxImage.Exclamation);

                        if (res == MessageBoxResult.Yes)
                        {
                            file = lastProject + "\r\n" + autoSaveProject;
                        }
                        else
                        {
                            if (AppSolution.Configuration.Projects.IsAutoLoadEnable)
                            {
                                file = autoLoadFile;
                            }
                        }
                    }
                }
                else
                {
                    if (AppSolution.Configuration.Projects.IsAutoLoadEnable)
                    {
                        file = autoLoadFile;
                    }
                }
                // OpenFile is sent every time, even when file is empty. The string goes to native
                // memory allocated by StringToHGlobalUni, together with the window handle.
                Mouse.SetCursor(Cursors.Wait);
                IntPtr handle = new WindowInteropHelper(this).Handle;
                AMCMethods.CommandHandler(AMCCommandId.OpenFile, handle, Marshal.StringToHGlobalUni(file));
                Mouse.SetCursor(Cursors.Arrow);
            }));

            SingletonObject<PowerManager>.Instance.CheckACPowerStatus();

            if (AppSolution.Configuration.Projects.IsAutoSaveEnable)
            {
                // The interval is configured in minutes and converted to milliseconds; for example
                // 5 becomes 5 * 60 * 1000 = 300000.
                this._projectAutoSaver.Start(AppSolution.Configuration.Projects.AutoSaveInterval * 60 * 1000);
            }

            // Setting Topmost on and off again raises the window above others without leaving it
            // always on top.
            this.Topmost = true;
            this.Activate();
            this.Topmost = false;

			return;
		}

        /// <summary>
        /// Stops autosave when the window leaves the tree, so the saver no longer runs for a closed
        /// window.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this._projectAutoSaver.Stop();
        }

        /// <summary>
        /// Applies configuration changes made while running: the start page's recent-project
        /// visibility and the autosave state. UpdateInterval runs in both branches, so the saver
        /// always holds the current interval, for example 10 minutes becomes 600000 ms.
        /// </summary>
        public void NotifyConfigurationChanged()
        {
            PageStart startPage = GetPage(PageId.StartPage) as PageStart;
            if (startPage != null)
            {
                ((PageStartViewModel)startPage.DataContext).IsRecentProjectsVisible = AppSolution.Configuration.Projects.IsRecentProjectsVisible;
            }

            if (AppSolution.Configuration.Projects.IsAutoSaveEnable)
            {
                this._projectAutoSaver.Start(AppSolution.Configuration.Projects.AutoSaveInterval * 60 * 1000);
            }
            else
            {
                this._projectAutoSaver.Stop();
            }
            this._projectAutoSaver.UpdateInterval(AppSolution.Configuration.Projects.AutoSaveInterval * 60 * 1000);

        }

		/// <summary>
		/// Raises the System.Windows.ContentControl.Content property changed event. Adds hook to the MainWindow.
		/// </summary>
		/// <param name="e">The arguments for the event.</param>
		protected override void OnSourceInitialized( EventArgs e )
		{
            // The hook is attached here because the HwndSource first exists at this point. Without
            // it none of the custom frame or private messages would be handled.
            this.messageSource = (HwndSource)PresentationSource.FromDependencyObject(this);
            if (this.messageSource != null)
            {
                this.messageSource.AddHook( WindowProc );
            }
           
            // ShowMode 1 is the value SaveWindowPos writes for a maximized window; every other
            // value opens the window in the normal state.
            this.WindowState = (AppSolution.Configuration.MainWindow.ShowMode == 1 ? WindowState.Maximized : WindowState.Normal);
            return;
		}

		/// <summary>
		/// Adds the minimize, thick-frame and maximize bits to the native style, so the system
		/// treats the window as minimizable, resizable and maximizable while WPF draws the frame.
		/// </summary>
		private void SetWindowStyleAndRendering()
		{
            HwndSource source = (HwndSource)PresentationSource.FromDependencyObject(this);

            if (source == null)
            {
                return;
            }

			int windowStyle = NativeMethods.GetWindowLong( source.Handle, NativeMethods.GWL_STYLE );

			windowStyle = windowStyle | NativeMethods.WS_MINIMIZEBOX | NativeMethods.WS_THICKFRAME | WS_MAXIMIZEBOX;

			NativeMethods.SetWindowLong( source.Handle, NativeMethods.GWL_STYLE, windowStyle );
		}

		#endregion

		#region Window size change

		/// <summary>
		/// Updates the application.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void Window_SizeChanged( object sender, SizeChangedEventArgs e )
		{
			// Clips the window to a rounded shape in device pixels while it is not maximized. The
			// bottom-right corner is made square by adding a 2*CORNER_SIZE square there. For an
			// 800x600 window that square runs from (780,580) to (800,600). The round rectangle
			// gets +1 because its right and bottom edges are excluded from the region.
			var hwnd = new WindowInteropHelper(this).Handle;
            int iWidthInPixels = NativeMethods.ConvertDIUToPixel(e.NewSize.Width);
            int iHeightInPixels = NativeMethods.ConvertDIUToPixel(e.NewSize.Height);
            if ( WindowState != WindowState.Maximized )
			{
                IntPtr hRgnDest = NativeMethods.CreateRoundRectRgn(0, 0, iWidthInPixels + 1, iHeightInPixels + 1, 23, 23);
				IntPtr hRgnLT2RB = NativeMethods.CreateRectRgn( iWidthInPixels - CORNER_SIZE * 2, iHeightInPixels - CORNER_SIZE * 2, iWidthInPixels, iHeightInPixels );
                NativeMethods.CombineRgn(hRgnDest, hRgnDest, hRgnLT2RB, NativeMethods.CombineRgnStyles.RGN_OR);
				NativeMethods.DeleteObject( hRgnLT2RB );

				// The window takes ownership of the region once SetWindowRgn succeeds. The
				// region is deleted here only when that call did not take it.
				if ( Convert.ToInt32( NativeMethods.SetWindowRgn( hwnd, hRgnDest, 1 ) ) == 0 )
					NativeMethods.DeleteObject( hRgnDest );
			}
			else
			{
				// A maximized window has its region removed, so it fills the work area without
				// rounded corners.
				NativeMethods.SetWindowRgn( hwnd, IntPtr.Zero, 1 );
			}

		}
        #endregion

       /// <summary>
       /// Called after every page switch, so the toolbar buttons and the header commands match the
       /// newly shown page.
       /// </summary>
       private void ResetToolBarAndHeaderBar()
        {
            this.ToolBarButtons.ResetButtons();
            
            this.MainWindowHeader.ResetState();
            this.MainWindowHeader.UpdateHeaderBarCommands();
        }

		#region Additional Mouse Input

		/// <summary>
		/// Windows the proc.
		/// </summary>
		/// <param name="handle">The handle.</param>
		/// <param name="msg">The MSG.</param>
		/// <param name="wParam">The w param.</param>
		/// <param name="lParam">The l param.</param>
		/// <param name="handled">if set to <c>true</c> [handled].</param>
		/// <returns>IntPtr.Zero</returns>
        private IntPtr WindowProc(IntPtr windowHandle, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Message pump hook for the window. Device detection sees every message first. The
            // switch handles the frame, power and private messages, and the message then goes on
            // to the header, toolbar and native layer. Only the early returns (non-client
            // activate, hit test, ignored device events) skip that forwarding.
            DeviceDetector.HandleMessage(msg, wParam, lParam);
			switch (msg)
			{
                case WM_ACTIVATEAPP:
                    if (this.shadowWindow != null)
                    {
                        // Keeps the shadow window directly behind this window whenever application
                        // activation changes.
                        this.shadowWindow.CorrectZOrder();
                    }
                    break;

                case NativeMethods.WM_GETMINMAXINFO:
                    OnGetMinMaxInfo(windowHandle, lParam);
                    break;

                case WM_NCCALCSIZE:
                    // Marking the message handled stops the default processing from reserving a
                    // standard frame, so the WPF content covers the whole window.
                    handled = true;
                    break;

                case WM_NCACTIVATE:
                    handled = true;
                    // An lParam of -1 tells the default handler not to repaint the non-client
                    // area, so no system title bar flashes over the custom frame on activation
                    // changes.
                    return NativeMethods.DefWindowProc(windowHandle, WM_NCACTIVATE, wParam, new IntPtr(-1));

				case NativeMethods.WM_NCHITTEST:
					handled = true;
					// The hit-test code decides resize, drag and client behavior for the custom
					// frame; see OnNcHitTest.
					return new IntPtr( OnNcHitTest(windowHandle, lParam));

                case NativeMethods.WM_POWERBROADCAST:
                    // On a power status change, a warning is shown the first time the AC line is
                    // reported offline. The message is marked handled whether or not the warning
                    // is shown.
                    if (wParam == (IntPtr)PBT_APMPOWERSTATUSCHANGE && !_batteryMsgReported)
                    {
                        NativeMethods.SystemPowerStatus powerStatus = new NativeMethods.SystemPowerStatus();
                        if (NativeMethods.GetSystemPowerStatus(ref powerStatus) && powerStatus.ACLineStatus == (byte)NativeMethods.ACLineStatus.Offline)
                        {
                            _batteryMsgReported = true;
                            System.Windows.MessageBox.Show(this, Strings.SystemOnBatteryWarning, Strings.EditingUIDialogSelleVan, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        handled = true;
                    }
                    break;

				case NativeMethods.WM_DWMCOMPOSITIONCHANGED:
					this.OnDwmCompositionChanged();
					break;

                // Switch page begin
                case WM_SWITCHPAGE:
                    {
                        // The page id arrives as an integer in wParam. The first requested page is
                        // remembered as startupPage, so Window_Loaded does not switch to the start
                        // page over it.
                        handled = true;
                        this.Dispatcher.TryInvoke(new Action(() =>
                        {
                            SwitchPage((PageId)(int)wParam);
                            if (this.startupPage == PageId.None)
                            {
                                this.startupPage = (PageId)(int)wParam;
                            }
                        }));
                    }
                    break;

                case WM_UPDATETITLE:
                    {
                        // wParam carries the project title and lParam the project name for the
                        // start page. An empty title falls back to the application name.
                        this.ProjectTitle = Marshal.PtrToStringUni(wParam);

                        if (string.IsNullOrEmpty(this.ProjectTitle))
                        {
                            this.Title = Strings.VisionApplicationName;
                        }
                        else
                        {
                            this.Title = this.ProjectTitle;
                        }

                        PageStart page = GetPage(PageId.StartPage) as PageStart;

                        page.SetProjectName(Marshal.PtrToStringUni(lParam));
                    }
                    break;

                case WM_APPEXIT:
                    {
                        // Shuts down the whole WPF application, which runs OnClosing and OnClosed
                        // on this window.
                        App.Current.Shutdown();
                    }
                    break;

                case WM_RESETSTARTMENU:
                    (GetPage(PageId.StartPage) as PageStart).ResetStartMenu();
                    break;

                case WM_HIDE_IN_TRAY:
                    {
                        // Hides the window for tray mode; the shadow is hidden with it so no
                        // outline stays on screen.
                        this.ShowWindow(SW_HIDE);
                        // shadowWindow is null on systems without DWM composition.
                        if (shadowWindow != null)
                        {
                            shadowWindow.ShowWindow(SW_HIDE);
                        }
                    }
                    break;

                case WM_RESTORE_FROM_TRAY:
                    {
                        this.ShowWindow(SW_SHOW);
                        if (shadowWindow != null)
                        {
                            shadowWindow.ShowWindow(SW_SHOW);
                        }
                    }
                    break;

                case NativeMethods.WM_DEVICECHANGE:
                // Device changes and the native API ready notice both refresh the start page's
                // device-related menus, but only while the start page is current.
                case WM_NEROAPIINITED:
                    {
                        if (GetCurrPage() != PageId.StartPage)
                        {
                            break;
                        }

                        if (msg == NativeMethods.WM_DEVICECHANGE)
                        {
                            // Device events other than arrival or removal return at once, which
                            // also skips the forwarding at the end of the hook.
                            if (wParam != (IntPtr)DBT_DEVICEARRIVAL && wParam != (IntPtr)DBT_DEVICEREMOVECOMPLETE)
                            {
                                return IntPtr.Zero;
                            }
                        }

                        var page = GetPage(PageId.StartPage) as FrameworkElement;
                        if (page == null)
                        {
                            break;
                        }

                        (page.DataContext as PageStartViewModel).UpdateDeviceRelativeMenus();
                    }
                    break;

                case WM_RECENT_PROJECT:
                    {
                        // The path becomes a recent project. A path with the .nvc extension also
                        // becomes the auto-load project, and the configuration is saved only when
                        // that value actually changes.
                        string projectName = Marshal.PtrToStringUni(wParam);//There is a null char in projectname, webapi will remove the null char
                        SingletonObject<RecentProjectsManager>.Instance.Add(projectName);

                        if (Path.GetExtension(projectName).ToLower() == ".nvc")
                        {
                            if (AppSolution.Configuration.Projects.AutoLoadProject != projectName)
                            {
                                AppSolution.Configuration.Projects.AutoLoadProject = projectName;
                                AppSolution.Configuration.Save();
                            }
                        }
                    }
                    break;

                case WM_NEWAUTOSAVEPROJECT:
                    {
                        // Passes the two strings from the native side to the auto saver, in wParam
                        // and lParam order.
                        this._projectAutoSaver.NewProjectSaved(Marshal.PtrToStringUni(wParam), Marshal.PtrToStringUni(lParam));
                    }
                    break;

                case WM_PRE_SHUTDOWN_PC:
                    {
                        // This is the only place that sets IsExitNormally to true. Window_Loaded
                        // reads it on the next start to decide whether to offer recovery.
                        AppSolution.Configuration.Projects.IsExitNormally = true;
                        AppSolution.Configuration.Save();
                    }
                    break;

                case WM_SYNCTOTITLE:
                    {
                        // Both paths end the case; nothing else is done for this message besides
                        // the forwarding below.
                        if (currentPage != PageId.EditingPage)
                        {
                            break;
                        }
                    }
                    break;

                case WM_OPEN_MEDIAFILE_EXTERNALLY:
                    {
                        // wParam carries the media paths as one Unicode string, passed as is to
                        // the start page drop zone.
                        string paths = Marshal.PtrToStringUni(wParam);
                        PageStart page = GetPage(PageId.StartPage) as PageStart;
                        
                        if (page != null)
                        {
                            ((page.DataContext as PageStartViewModel).DropZoneDragDrop as DropZoneDragDrop).OpenMediaFilesExternally(paths);
                        }
                    }
                    break;

                default:
                    break;
			}

			// Every message that reaches this point, handled above or not, is passed to these
			// three receivers in this order.
			MainWindowHeader.HandleMessage( msg, wParam, lParam );
			ToolBarButtons.HandleMessage( msg, wParam, lParam );
            AMCMethods.MessageHandler(windowHandle, msg, wParam, lParam);

			return IntPtr.Zero;
		}

		/// <summary>
		/// Called when WM_NCHITTEST is sent to the window.
		/// </summary>
		/// <param name="handle">The window handle.</param>
		/// <param name="lParam">The lParam.</param>
		/// <returns>An hit test code value.</returns>
		private int OnNcHitTest( IntPtr windowHandle, IntPtr lParam )
		{
			// Extract the mouse location.
			NativeMethods.NativePoint cursorPoint = new NativeMethods.NativePoint { X = (short)( lParam.ToInt64() ), Y = (short)( lParam.ToInt64() >> 16 ) };

			// Both the cursor point and the window rectangle are in screen coordinates, so they
			// are compared directly.
			NativeMethods.RECT rc;
			NativeMethods.GetWindowRect( windowHandle, out rc );

			// Check if the mouse is on the border of the window.
			if ( WindowState != WindowState.Maximized )
			{
				// Corners are tested before edges, with the larger CORNER_SIZE zone. For a window
				// rect with left and top at 100, the cursor (105,103) gives HTTOPLEFT, and
				// (300,103) falls through to HTTOP because 103 < 100 + BORDER_SIZE.
				if ( cursorPoint.Y < ( rc.Top + CORNER_SIZE ) && cursorPoint.X < ( rc.Left + CORNER_SIZE ) ) return NativeMethods.HTTOPLEFT;
				if ( cursorPoint.Y < ( rc.Top + CORNER_SIZE ) && cursorPoint.X > ( rc.Right - CORNER_SIZE ) ) return NativeMethods.HTTOPRIGHT;
				if ( cursorPoint.Y > ( rc.Bottom - CORNER_SIZE ) && cursorPoint.X < ( rc.Left + CORNER_SIZE ) ) return NativeMethods.HTBOTTOMLEFT;
				if ( cursorPoint.Y > ( rc.Bottom - CORNER_SIZE ) && cursorPoint.X > ( rc.Right - CORNER_SIZE ) ) return NativeMethods.HTBOTTOMRIGHT;

				if ( cursorPoint.Y < ( rc.Top + BORDER_SIZE ) ) return NativeMethods.HTTOP;
				if ( cursorPoint.Y > ( rc.Bottom - BORDER_SIZE ) ) return NativeMethods.HTBOTTOM;
				if ( cursorPoint.X < ( rc.Left + BORDER_SIZE ) ) return NativeMethods.HTLEFT;
				if ( cursorPoint.X > ( rc.Right - BORDER_SIZE ) ) return NativeMethods.HTRIGHT;
			}

			// If the cursor is on a draggable header area, return HTCAPTION.
			object header = this.MainWindowHeader;
			// The header area returns HTCAPTION, so the system moves the window by dragging it and
			// maximizes or restores it on double click.
			if ( header != null && HeaderBar.IsMouseOverWindowHeader( new System.Windows.Point( (double)cursorPoint.X, (double)cursorPoint.Y ), header ) )
			{
				return NativeMethods.HTCAPTION;
			}

			// Otherwise, return HTCLIENT.
			return NativeMethods.HTCLIENT;
		}

		/// <summary>
		/// Adjusts the maximized client rect.
		/// If we don't do this, the application client area will occupy the whole
		/// screen (covering the edge border and the taskbar).
		/// </summary>
		/// <param name="hwnd">The hwnd</param>
		/// <param name="lParam">The lParam</param>
		private static void OnGetMinMaxInfo( IntPtr handle, IntPtr parameter )
		{
			// Reads the structure the system passed in lParam, changes the maximize fields, and
			// writes it back at the end.
			NativeMethods.MINMAXINFO mmi = (NativeMethods.MINMAXINFO)Marshal.PtrToStructure( parameter, typeof( NativeMethods.MINMAXINFO ) );

			// Get the handle of the default monitor.
			IntPtr currentMonitor = NativeMethods.MonitorFromWindow( handle, NativeMethods.MONITOR_DEFAULTTONEAREST );

			if ( currentMonitor != IntPtr.Zero )
			{
				// Get the monitor info.
				NativeMethods.MONITORINFO monitorInfo = new NativeMethods.MONITORINFO();
				NativeMethods.GetMonitorInfo( currentMonitor, monitorInfo );
				NativeMethods.RECT rcWorkArea = monitorInfo.rcWork;
				NativeMethods.RECT rcMonitorArea = monitorInfo.rcMonitor;

				// Calculate the maximized position.
				mmi.ptMaxPosition.x = Math.Abs( rcWorkArea.Left - rcMonitorArea.Left );
				mmi.ptMaxPosition.y = Math.Abs( rcWorkArea.Top - rcMonitorArea.Top );

				// Now calculate the maximized size
				mmi.ptMaxSize.x = Math.Abs( rcWorkArea.Right - rcWorkArea.Left );
				mmi.ptMaxSize.y = Math.Abs( rcWorkArea.Bottom - rcWorkArea.Top );
			}

			// Return the MINMAXINFO.
			Marshal.StructureToPtr( mmi, parameter, true );
		}

		#endregion

		/// <summary>
		/// Restores the window placement.
		/// </summary>
		private void RestoreWindowPlacement()
		{
			// With ShowMode 3 the saved rectangle is not applied and the window keeps its default
			// placement.
			if ( AppSolution.Configuration.MainWindow.ShowMode == 3 )
			{
				return;
			}


			// Check if the user closed the app when it was maximised - if so start up
			// maximised, otherwise make sure the window is comfortably on screen.
			bool bestFit = true;
            // The saved rectangle is in device pixels (SaveWindowPos stores GetWindowPlacement
            // values) and is converted to device-independent units before use.
            System.Drawing.Rectangle desiredStartupRectangle = new System.Drawing.Rectangle((int)AppSolution.Configuration.MainWindow.StarupRect.X, (int)AppSolution.Configuration.MainWindow.StarupRect.Y, (int)AppSolution.Configuration.MainWindow.StarupRect.Width, (int)AppSolution.Configuration.MainWindow.StarupRect.Height);

            // Make sure it's on screen somewhere...
            if (desiredStartupRectangle.Width >= this.MinWidth && desiredStartupRectangle.Height >= this.MinHeight)
            {
                // The saved rectangle is used only if at least 90% of its area lies in the working
                // areas of all screens together. For 1000x800 that means at least 720000 visible
                // pixels. Otherwise the best-fit path below runs.
                int numPixelsOnscreen =
                    System.Windows.Forms.Screen.AllScreens
                    .Select(screen => System.Drawing.Rectangle.Intersect(screen.WorkingArea, desiredStartupRectangle).Size)
                    .Select(size => size.Width * size.Height)
                    .Sum();

                if (numPixelsOnscreen >= (0.9 * desiredStartupRectangle.Width * desiredStartupRectangle.Height))
                {
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                    this.Left = NativeMethods.ConvertPixelToDIU(desiredStartupRectangle.Left);
                    this.Top = NativeMethods.ConvertPixelToDIU(desiredStartupRectangle.Top);
                    this.Width = NativeMethods.ConvertPixelToDIU(desiredStartupRectangle.Width);
                    this.Height = NativeMethods.ConvertPixelToDIU(desiredStartupRectangle.Height);
                    bestFit = false;
                }
            }

			// Check window size - make sure it's not higher than the max allowed size by the OS.
			if ( bestFit == true )
			{
                // Best fit only clamps to the primary screen's working area, and only in the
                // dimension where the current size is too large.
                double ScreenTop = NativeMethods.ConvertPixelToDIU(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top);
                double ScreenHeight = NativeMethods.ConvertPixelToDIU(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
                double ScreenLeft = NativeMethods.ConvertPixelToDIU(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Left);
                double ScreenWidth = NativeMethods.ConvertPixelToDIU(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width);

                // Check the height.
                if ( this.Height > ScreenHeight )
                {
					this.WindowStartupLocation = WindowStartupLocation.Manual;
                    this.Top = ScreenTop;
                    this.Height = ScreenHeight;
                }

                // Check the width
                if (this.Width > ScreenWidth)
                {
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                    this.Left = ScreenLeft;
                    this.Width = ScreenWidth;
                }
			}
		}
        #region ChromeHelper
		/// <summary>
		/// Detaches both page borders, disposes the hosted controls and then sends UnInit to the
		/// native layer before the base close runs.
		/// </summary>
		protected override void OnClosed( EventArgs e )
		{
            EditingPageBorder.Child = null;
            PageBorder.Child = null;
			ClearPages();

            AMCMethods.CommandHandler(AMCCommandId.UnInit, IntPtr.Zero, IntPtr.Zero);

            this.PreviewKeyDown -= MainWindow_PreviewKeyDown;
			base.OnClosed( e );
		}

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            this.PreviewKeyDown += MainWindow_PreviewKeyDown;
        }

        /// <summary>
        /// On the content and menu-authoring pages, navigation keys are marked handled during the
        /// preview phase, so no element on those pages receives them.
        /// </summary>
        private void MainWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (this.currentPage == PageId.ContentPage || this.currentPage == PageId.MenuAuthoringPage)
            {
                if (e.Key == System.Windows.Input.Key.Home
                    || e.Key == System.Windows.Input.Key.End
                    || e.Key == System.Windows.Input.Key.Prior
                    || e.Key == System.Windows.Input.Key.Next
                    || e.Key == System.Windows.Input.Key.Up
                    || e.Key == System.Windows.Input.Key.Down
                    || e.Key == System.Windows.Input.Key.Left
                    || e.Key == System.Windows.Input.Key.Right)
                {
                    e.Handled = true;
                }
            }
        }

		/// <summary>
		/// Restores a minimized window before activating it, so a tray click always brings it back
		/// into view.
		/// </summary>
		private void OnSysTrayIconClicked( object sender, EventArgs e )
		{
			if ( WindowState == WindowState.Minimized )
			{
				WindowState = WindowState.Normal;
			}

			Activate();
		}

        private void OnWindowActivate(object sender, EventArgs e)
        {
            Activate();
        }

		#region OnDwmCompositionChanged
		/// <summary>
		/// Called when [DWM composition changed].
		/// If enabled, displays the shadow window.
		/// </summary>
		private void OnDwmCompositionChanged()
		{
			// Create a new shadow window  if enabled.
			if ( DwmHelper.IsCompositionEnabled )
			{
				if ( this.shadowWindow == null )
				{
					this.shadowWindow = new ShadowWindow();
					this.shadowWindow.Show( this );
				}
			}
			else
			{
				if ( this.shadowWindow != null )
				{
					this.shadowWindow.Close();
				}
				this.shadowWindow = null;
			}
		}
        #endregion

        /// <summary>
        /// Closing needs consent from the native layer twice: UnInitPre and then UninitUI, and
        /// either refusal cancels the close. In between, on the editing page, media being added is
        /// cancelled and the page syncs to its title. The placement is saved only after both steps
        /// succeed. After a failed start none of this runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!(System.Windows.Application.Current as App).IsFailed)
            {
                if (! AMCMethods.CommandHandler(AMCCommandId.UnInitPre, IntPtr.Zero, IntPtr.Zero))
                {
                    e.Cancel = true;
                }
                else
                {
                    if (this.currentPage == PageId.EditingPage)
                    {
                        PageEditing pageEditing = GetPage(this.currentPage) as PageEditing;
                        if (pageEditing != null)
                        {
                            if (MediaAssetManager.Instant.IsAddingFiles())
                            {
                                MediaAssetManager.Instant.CancelAsync();
                            }
                            
                            pageEditing.SyncToTitle();
                        }
                    }
                    
                    if (!AMCMethods.CommandHandler(AMCCommandId.UninitUI, IntPtr.Zero, IntPtr.Zero))
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        if (this.currentPage == PageId.EditingPage)
                        {
                            EditingViewSolution.Manager.ExitUI(); 
                        }
                        this.SaveWindowPos();
                    }
                }
            }
            
            base.OnClosing(e);
        }

		/// <summary>
		/// Stores the restored-state rectangle even when the window is maximized, plus ShowMode 1
		/// for maximized and 0 otherwise. Any exception is swallowed, so a failed save never blocks
		/// closing.
		/// </summary>
		protected void SaveWindowPos()
		{
            try
            {
			    IntPtr	hwnd = AppSolution.MainWindowHandle;
                NativeMethods.WINDOWPLACEMENT	wp = NativeMethods.WINDOWPLACEMENT.Default;

			    if( NativeMethods.GetWindowPlacement( hwnd, ref wp ) )
			    {
				    AppSolution.Configuration.MainWindow.StarupRect = new System.Windows.Rect( new System.Windows.Point( wp.NormalPosition.Left, wp.NormalPosition.Top ), new System.Windows.Point( wp.NormalPosition.Right, wp.NormalPosition.Bottom ) );
                    AppSolution.Configuration.MainWindow.ShowMode = wp.ShowCmd == NativeMethods.SW_MAXIMIZE ? 1 : 0;
				    AppSolution.Configuration.Save();
			    }
            }
            catch
            {
                return;
            }

		}

		/// <summary>
		/// Static, so it acts on Application.Current.MainWindow. A switch to the current page, or
		/// to an id without a page, does nothing. The native layer and the switch-page event both
		/// get the new and the last page. The editing page goes into its own border. The old page
		/// is then removed by EditingPage_Loaded, while other pages replace the content of
		/// PageBorder at once.
		/// </summary>
		protected static void SwitchPage( PageId pageId )
		{
			MainWindow pWnd = System.Windows.Application.Current.MainWindow as MainWindow;
			if ( pWnd != null )
			{
                if (pageId == pWnd.currentPage)//cancel page to the same page
                {
                    return;
                }

				if ( !pWnd.pages.ContainsKey( pageId ) )
					return;

                // lastPage is not overwritten with None, so the first switch leaves it at its
                // initial value.
                if (pWnd.currentPage != PageId.None)//there is not lastpage records for the None startpage.
                {
                    pWnd.lastPage = pWnd.currentPage;
                }

                SelleVan.Common.AMCMethods.PageHandler(AMCPageCmdId.OnPageSwitch, new IntPtr((Int32)pageId), new IntPtr((Int32)pWnd.lastPage));

                ((CompositeWpfEvent<NotifySwitchPageEventArgs>)AppSolution.GetEvent<NotifySwitchPageEvent>()).Publish(new NotifySwitchPageEventArgs((Int32)pWnd.lastPage, (Int32)pageId));

                if (pageId == PageId.EditingPage)
                {
                    pWnd.EditingPageBorder.Child = pWnd.pages[pageId];
                    var editingPage = pWnd.pages[pageId] as FrameworkElement;
                    // PageBorder keeps showing the previous page until the editing page has
                    // loaded, which avoids an empty frame during the change.
                    editingPage.Loaded += EditingPage_Loaded;
                }
                else
				{
                    pWnd.EditingPageBorder.Child = null;
                    pWnd.PageBorder.Child      = pWnd.pages[pageId];
                    pWnd.PageBorder.Visibility = Visibility.Visible;
                    pWnd.Focus();
				}

			    pWnd.currentPage = pageId;

                pWnd.ResetToolBarAndHeaderBar();
			}
		}

        private static void EditingPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once per switch: the handler removes itself, then clears and collapses the
            // general page border at Render priority, after the editing page is shown.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                MainWindow pWnd = System.Windows.Application.Current.MainWindow as MainWindow;
                (pWnd.pages[PageId.EditingPage] as FrameworkElement).Loaded -= EditingPage_Loaded;
                pWnd.PageBorder.Child = null;
                pWnd.PageBorder.Visibility = Visibility.Collapsed;
                pWnd.Focus();
            }));
        }
		#endregion

		#region Page Navigation

		/// <summary>
		/// called to switch to the next page
		/// </summary>
		public static bool NextPage()
		{
			// return true if switched sucessfully. otherwise return false.
            return (AMCMethods.PageHandler(AMCPageCmdId.NextPage, IntPtr.Zero, IntPtr.Zero) > 0);
		}
        
        /// <summary>
        /// Asks the native layer to go back one page; a positive result means the switch happened.
        /// </summary>
        public static bool PreviousPage()
        {
            // return true if switched sucessfully. otherwise return false.
            return (AMCMethods.PageHandler(AMCPageCmdId.PreviousPage, IntPtr.Zero, IntPtr.Zero) > 0);
        }

		/// <summary>
		/// Gets the page.
		/// </summary>
		/// <param name="pageId">The page id.</param>
		/// <returns></returns>
		public static UIElement GetPage( PageId pageId )
		{
			// Returns null when there is no MainWindow or the id is None. The dictionary indexer
			// throws for an id that has no page, which is the case for every id after a failed
			// start.
			MainWindow pWnd = System.Windows.Application.Current.MainWindow as MainWindow;
			return ( pWnd != null && pageId != PageId.None ) ? pWnd.pages[pageId] : null;
		}

		public static PageId GetCurrPage()
		{
			// Returns None when the application's main window is not a MainWindow.
			MainWindow pWnd = System.Windows.Application.Current.MainWindow as MainWindow;
			return ( pWnd != null ) ? pWnd.currentPage : PageId.None;
		}

		/// <summary>
		/// Gets the last page.
		/// </summary>
		/// <returns></returns>
		public static PageId GetLastPage()
		{
			// Returns the page shown before the current one, or None when there is no MainWindow.
			MainWindow pWnd = System.Windows.Application.Current.MainWindow as MainWindow;
			return ( pWnd != null ) ? pWnd.lastPage : PageId.None;
		}
		#endregion
	}
}
