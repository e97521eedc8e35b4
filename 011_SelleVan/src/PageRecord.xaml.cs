/*
 * Hosts the record page with the same lifecycle as the other hosted pages. OnSwitchPage arms
 * isLoad when this page is entering or leaving. Loaded then hooks the host's window messages and
 * sends a load command carrying the host handle and page id. Unloaded undoes both in a queued
 * dispatcher callback. Save As is shown enabled, Save and Abort are shown but disabled, and every
 * other button is hidden; clicks on those three become AMCMethods commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan
{
	public partial class PageRecord : UserControl, IToolBarHelper
	{
		private bool isLoad;

		public PageId PageId
		{
			get { return PageId.RecordPage; }
		}

		public PageRecord()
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
			// UpdateLayout is repeated until the host element reports a non-zero handle, so the
			// load command never receives IntPtr.Zero as its window.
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
				// Unload puts the page id in the first argument and zero in the second, unlike the
				// load call, which passes the handle first and the page id second.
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
				case ToolBarButtonId.SaveAs:
					isShow = true;
					isEnable = true;
					break;
				case ToolBarButtonId.Save:
				case ToolBarButtonId.Abort:
					isShow = true;
					isEnable = false;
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
				case ToolBarButtonId.Abort:
					AMCMethods.CommandHandler(AMCCommandId.WPF_ABORT_RECORD, IntPtr.Zero, IntPtr.Zero);
					break;
			}
		}
	}
}
