/*
 * Hosts the content page in a native window inside ControlHostElement and maps its toolbar to AMC
 * commands. OnSwitchPage sets isLoad when this page is entered or left. Loaded then creates the
 * native page on the host handle, and Unloaded removes the message hook and destroys the page on a
 * later dispatcher pass. Besides Save and SaveAs it forwards Undo, Redo and Export, and DiscFormat
 * can open a selection dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using SelleVan.Common;

namespace SelleVan
{
	public partial class PageContent : UserControl, IToolBarHelper
	{
		/// <summary>
		/// True only between a page switch involving this page and the next Loaded or Unloaded,
		/// which consume it.
		/// </summary>
		private bool isLoad = false;

		public PageId PageId
		{
			get
			{
				return PageId.ContentPage;
			}
		}
		public PageContent()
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
				// Spins layout passes until the native window exists, because its handle is the
				// target given to ctCreatePage along with the page id.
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
				// Deferred with BeginInvoke, so the unhook and the destroy command run after the
				// current unload handling returns.
				this.Dispatcher.BeginInvoke(new Action(delegate()
				{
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
				// Undo, Redo, Save and Export start visible but disabled. SaveAs is the only
				// button enabled by default, and every other button, DiscFormat included, starts
				// hidden.
				case ToolBarButtonId.Undo:
				case ToolBarButtonId.Redo:
				case ToolBarButtonId.Save:
				case ToolBarButtonId.Export:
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
				case ToolBarButtonId.Next:
				case ToolBarButtonId.Burn:
				case ToolBarButtonId.Abort:
				case ToolBarButtonId.StartExport:
				case ToolBarButtonId.DiscFormat:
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
				case ToolBarButtonId.Export:
					{
						AMCMethods.CommandHandler(AMCCommandId.ctExportRequest, IntPtr.Zero, IntPtr.Zero);
						break;
					}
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
				case ToolBarButtonId.Undo:
					{
						AMCMethods.CommandHandler(AMCCommandId.ctUndoRequest, IntPtr.Zero, IntPtr.Zero);
						break;
					}
				case ToolBarButtonId.Redo:
					{
						AMCMethods.CommandHandler(AMCCommandId.ctRedoRequest, IntPtr.Zero, IntPtr.Zero);
						break;
					}
				case ToolBarButtonId.Next:
					{
						MainWindow.NextPage();
						break;
					}
				case ToolBarButtonId.DiscFormat:
					{
						// Both analytics events are sent on every click, even when the command
						// below returns false and no dialog opens.
						GAnalyticsHelper.Instance.TrackEvent("Level 4", "Change disc format in Content screen", "Change disc format", "Content screen");
						GAnalyticsHelper.Instance.TrackEvent("Level 3", "Change disc format", "General", "Content screen");
						
						// The dialog is shown modally only when ctDiscFormatOptionRequest reports
						// true.
						if (AMCMethods.CommandHandler(AMCCommandId.ctDiscFormatOptionRequest, IntPtr.Zero, IntPtr.Zero))
						{
							DiscFormatSelectionDlg dlg = new DiscFormatSelectionDlg(DiscFormatDlgType.SwitchDiscFormat);
							dlg.ShowDialog();
						}
						
						break;
					}
			}
		}
	}
}
