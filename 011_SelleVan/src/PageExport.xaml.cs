/*
 * Hosts the export page as a native window inside ControlHostElement and maps its toolbar to AMC
 * commands. OnSwitchPage arms isLoad on entering or leaving the page. The next Loaded hooks window
 * messages, forces layout until the host has a handle and sends ctCreatePage. The next Unloaded
 * defers the unhooking and ctDestroyPage to a later dispatcher pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using SelleVan.Common;

namespace SelleVan
{
	public partial class PageExport : UserControl, IToolBarHelper
	{
		private bool isLoad = false;
		public PageId PageId
		{
			get
			{
				return PageId.ExportPage;
			}
		}
		
		public PageExport()
		{
			// GetExportHWAOption is called before InitializeComponent, ahead of building any XAML
			// element.
			AMCMethods.GetExportHWAOption();
			
			this.InitializeComponent();
			AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(this.OnSwitchPage);
		}
		
		private void OnSwitchPage(NotifySwitchPageEventArgs args)
		{
			if (args.NewPage == (int)this.PageId)
			{
				this.isLoad = true;
			}
			else if (args.OldPage == (int)this.PageId)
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
				// Layout is repeated until the native window handle exists, because ctCreatePage
				// is sent with that handle.
				while (this.ControlHostElement.Handle == IntPtr.Zero)
				{
					this.UpdateLayout();
				}
				AMCMethods.CommandHandler(AMCCommandId.ctCreatePage, this.ControlHostElement.Handle, new IntPtr((int)this.PageId));
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (this.isLoad)
			{
				this.isLoad = false;
				this.Dispatcher.BeginInvoke(new Action(delegate()
				{
					this.ControlHostElement.WndProcEvent -= new WndProcHandler(this.control_WndProcEvent);
					// Destroy takes the page id as its first argument, whereas ctCreatePage passes
					// the host handle first and the id second.
					AMCMethods.CommandHandler(AMCCommandId.ctDestroyPage, new IntPtr((int)this.PageId), IntPtr.Zero);
				}));
			}
		}

		private void control_WndProcEvent(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			// Messages raised through WndProcEvent are passed unchanged to
			// AMCMethods.MessageHandler.
			AMCMethods.MessageHandler(hwnd, msg, wParam, lParam);
		}

		public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
		{
			switch (buttonId)
			{
				case ToolBarButtonId.Save:
					{
						isShow = true;
						isEnable = false;
						break;
					}
				case ToolBarButtonId.SaveAs:
					{
						isShow = true;
						isEnable = true;
						break;
					}
				// Back and StartExport start shown and enabled; Abort falls to the default case
				// and starts hidden.
				case ToolBarButtonId.Back:
				case ToolBarButtonId.StartExport:
					{
						isShow = true;
						isEnable = true;
						break;
					}
				default:
					{
						isShow = false;
						isEnable = false;
						break;
					}
			}
		}

		public void DoButtonClick(ToolBarButtonId buttonId)
		{
			switch (buttonId)
			{
				case ToolBarButtonId.Save:
					{
						AMCMethods.CommandHandler(AMCCommandId.ctDefaultCommand, IntPtr.Zero, IntPtr.Zero);
						break;
					}
				case ToolBarButtonId.SaveAs:
					{
						AMCMethods.CommandHandler(AMCCommandId.ctDefaultCommand2, IntPtr.Zero, IntPtr.Zero);
						break;
					}
				case ToolBarButtonId.Back:
					{
						MainWindow.PreviousPage();
						break;
					}
				case ToolBarButtonId.Abort:
					{
						AMCMethods.CommandHandler(AMCCommandId.ctCancelRequest, IntPtr.Zero, IntPtr.Zero);
						break;
					}
				case ToolBarButtonId.StartExport:
					{
						AMCMethods.CommandHandler(AMCCommandId.ctUploadRequest, IntPtr.Zero, IntPtr.Zero);
						break;
					}
			}
		}
	}
}
