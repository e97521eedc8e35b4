/*
 * Hosts the record setup page, loading and unloading its hosted content through AMCMethods when a
 * page switch names it, and forwarding the host's window messages while it is loaded. Clicks drive
 * page navigation through MainWindow or send save commands. A disc format change records
 * analytics, asks AMCMethods to switch the format and opens a modal selection dialog only if that
 * call succeeds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan
{
	public partial class PageRecordSetup : UserControl, IToolBarHelper
	{
		private bool isLoad;

		public PageId PageId
		{
			get { return PageId.RecordSetupPage; }
		}

		public PageRecordSetup()
		{
			InitializeComponent();
			((CompositeWpfEvent<NotifySwitchPageEventArgs>)AppSolution.GetEvent<NotifySwitchPageEvent>()).Subscribe(OnSwitchPage);
		}

		private void OnSwitchPage(NotifySwitchPageEventArgs args)
		{
			// Either direction counts: a switch onto this page arms a load and a switch away arms
			// an unload. For example, a NewPage equal to (int)PageId.RecordSetupPage sets the
			// flag.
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
			// The unhook and the unload command are queued on the dispatcher rather than run
			// inside the Unloaded handler. The flag is already cleared, so a second Unloaded
			// before the next switch returns early.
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
				case ToolBarButtonId.Back:
				case ToolBarButtonId.SaveAs:
					isShow = true;
					isEnable = true;
					break;
				case ToolBarButtonId.Save:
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
				case ToolBarButtonId.Back:
					MainWindow.PreviousPage();
					break;
				case ToolBarButtonId.Burn:
				case ToolBarButtonId.Write:
					MainWindow.NextPage();
					break;
				case ToolBarButtonId.DiscFormat:
					ChangeDiscFormat();
					break;
			}
		}

		private void ChangeDiscFormat()
		{
			GAnalyticsHelper.Instance.TrackEvent("Level 4", "Change disc format in Burn screen", "Change disc format", "Burning screen");
			GAnalyticsHelper.Instance.TrackEvent("Level 3", "Change disc format", "General", "Burning screen");

			// A false result leaves the dialog unopened, while the two analytics events above are
			// recorded either way.
			if (!AMCMethods.CommandHandler(AMCCommandId.WPF_SWITCH_DISC_FORMAT, IntPtr.Zero, IntPtr.Zero))
				return;

			DiscFormatSelectionDlg dialog = new DiscFormatSelectionDlg(DiscFormatDlgType.SwitchDiscFormat);
			dialog.ShowDialog();
		}
	}
}
