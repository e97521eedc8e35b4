/*
 * Hosts one page whose content is driven through AMCMethods. A page-switch notification that names
 * this page arms the isLoad flag. The next Loaded event then hooks the host element's window
 * messages and sends a load command with the host's handle, or the next Unloaded event unhooks
 * them and sends an unload command. While the page is loaded, every host message is passed to
 * AMCMethods.MessageHandler. The toolbar reads each button's initial state from
 * GetButtonDefaultStatus and sends clicks to DoButtonClick, which turns them into commands or a
 * move to the next page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan
{
	public partial class PagePVRChapters : UserControl, IToolBarHelper
	{
		/// <summary>
		/// Only OnSwitchPage sets this flag, and whichever of the Loaded or Unloaded handlers runs
		/// first clears it. As a result, each switch that involves this page triggers at most one
		/// load or unload.
		/// </summary>
		private bool isLoad;

		public PageId PageId
		{
			get { return PageId.PVRChaptersPage; }
		}

		public PagePVRChapters()
		{
			InitializeComponent();
			((CompositeWpfEvent<NotifySwitchPageEventArgs>)AppSolution.GetEvent<NotifySwitchPageEvent>()).Subscribe(OnSwitchPage);
		}

		private void OnSwitchPage(NotifySwitchPageEventArgs args)
		{
			if (args.NewPage == (int)PageId || args.OldPage == (int)PageId)
			{
				isLoad = true;
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (!isLoad)
				return;

			isLoad = false;
			ControlHostElement.WndProcEvent += control_WndProcEvent;
			while (ControlHostElement.Handle == IntPtr.Zero)
			{
				UpdateLayout();
			}
			AMCMethods.CommandHandler(AMCCommandId.WPF_LOAD_PAGE, ControlHostElement.Handle, new IntPtr((int)PageId));
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (!isLoad)
				return;

			isLoad = false;
			Dispatcher.BeginInvoke(new Action(() =>
			{
				ControlHostElement.WndProcEvent -= control_WndProcEvent;
				AMCMethods.CommandHandler(AMCCommandId.WPF_UNLOAD_PAGE, new IntPtr((int)PageId), IntPtr.Zero);
			}));
		}

		private void control_WndProcEvent(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			AMCMethods.MessageHandler(hwnd, msg, wParam, lParam);
		}

		public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
		{
			switch (buttonId)
			{
				case ToolBarButtonId.Undo:
				case ToolBarButtonId.Redo:
				case ToolBarButtonId.Save:
					isShow = true;
					isEnable = false;
					break;
				case ToolBarButtonId.Next:
				case ToolBarButtonId.SaveAs:
					isShow = true;
					isEnable = true;
					break;
				default:
					isShow = false;
					isEnable = false;
					break;
			}
		}

		public void DoButtonClick(ToolBarButtonId buttonId)
		{
			switch (buttonId)
			{
				case ToolBarButtonId.Save:
					AMCMethods.CommandHandler(AMCCommandId.WPF_SAVE, IntPtr.Zero, IntPtr.Zero);
					break;
				case ToolBarButtonId.SaveAs:
					AMCMethods.CommandHandler(AMCCommandId.WPF_SAVE_AS, IntPtr.Zero, IntPtr.Zero);
					break;
				case ToolBarButtonId.Undo:
					AMCMethods.CommandHandler(AMCCommandId.WPF_UNDO, IntPtr.Zero, IntPtr.Zero);
					break;
				case ToolBarButtonId.Redo:
					AMCMethods.CommandHandler(AMCCommandId.WPF_REDO, IntPtr.Zero, IntPtr.Zero);
					break;
				case ToolBarButtonId.Next:
					MainWindow.NextPage();
					break;
			}
		}
	}
}
