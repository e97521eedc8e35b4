/*
 * Hosts a page whose content is drawn by a native window inside ControlHostElement, and supplies
 * the toolbar rules for that page. A page-switch event arms the isLoad flag. The next Loaded then
 * hooks the host's window messages, waits for its handle and asks AMCMethods to create the page on
 * it. The next Unloaded unhooks the messages and destroys the page on a later dispatcher pass.
 * Toolbar clicks become AMC commands or page navigation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using SelleVan.Common;

namespace SelleVan
{
	public partial class PageCaptureToMedia : UserControl, IToolBarHelper
	{
		/// <summary>
		/// Set only by OnSwitchPage and cleared by the first Loaded or Unloaded that follows, so
		/// Loaded or Unloaded raised for any other reason does nothing.
		/// </summary>
		private bool isLoad = false;

		public PageId PageId
		{
			get
			{
				return PageId.CaptureToMediaPage;
			}
		}
		public PageCaptureToMedia()
		{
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
				// ctCreatePage needs a real window handle, so layout is forced again and again
				// until the host has created one.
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
					// Removing a newly built delegate works because delegates compare equal by
					// target and method.
					this.ControlHostElement.WndProcEvent -= new WndProcHandler(this.control_WndProcEvent);
					AMCMethods.CommandHandler(AMCCommandId.ctDestroyPage, new IntPtr((int)this.PageId), IntPtr.Zero);
				}));
			}
		}

		private void control_WndProcEvent(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
		{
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
				case ToolBarButtonId.Back:
					{
						isShow = true;
						isEnable = true;
						break;
					}
				case ToolBarButtonId.Next:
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
				case ToolBarButtonId.Next:
					{
						MainWindow.NextPage();
						break;
					}
			}
		}
	}
}
