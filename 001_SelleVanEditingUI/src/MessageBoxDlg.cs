/*
 * Shows a modal message dialog owned by the main window, with an optional icon, buttons chosen by
 * flags and an optional never-show-again check box. Each constructor applies the caption and icon,
 * then calls InitializeButtons, which shows the flagged buttons, tags each with the result it
 * stands for and makes the first visible one the default. A button click stores its tag in _result
 * and closes the window, so ShowInternal, blocked in ShowDialog, returns that value. The check box
 * is persisted two ways: the int-driven constructor writes it to the registry through
 * NeverOP_Click, while the MBNeverShowAgainType constructor writes it to configuration when a
 * button closes the dialog.
 */
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace SelleVan.EditingUI
{
	public partial class MessageBoxDlg : ToolWindow
	{
		/// <summary>
		/// Values match the int passed to the second constructor: 1 selects NeverOptimize, 2
		/// NeverShowAgain, and 0 leaves the check box hidden.
		/// </summary>
		public enum NeverShowAgainOption
		{
			None,
			NeverOptimize,
			NeverShowAgain
		}

		/// <summary>
		/// Keeps its default value unless a button with a valid tag is clicked, so closing the
		/// window another way returns that default from ShowInternal.
		/// </summary>
		private MessageBoxResult _result;

		/// <summary>
		/// Set only by the second constructor; decides which registry setting NeverOP_Click writes.
		/// </summary>
		private NeverShowAgainOption _neverShowOption;

		/// <summary>
		/// Set only by the third constructor; when non-zero, Button_Click saves the check box state
		/// to configuration.
		/// </summary>
		private MBNeverShowAgainType _neverShowAgainType;

		internal MessageBoxDlg(object content, string caption, MessageBoxButtons buttons, MessageBoxImage icon)
		{
			InitializeComponent();
			base.Owner = AppSolution.MainWindow;
			// A null or empty caption keeps whatever Title the window already has.
			if (!string.IsNullOrEmpty(caption))
			{
				base.Title = caption;
			}
			// Any icon other than Hand, Exclamation or Asterisk collapses the image so it takes no
			// layout space.
			switch (icon)
			{
			case MessageBoxImage.Hand:
				PART_Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Dialog_Error_48x48.png"));
				break;
			case MessageBoxImage.Exclamation:
				PART_Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Dialog_Warning_48x48.png"));
				break;
			case MessageBoxImage.Asterisk:
				PART_Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Dialog_Info_48x48.png"));
				break;
			default:
				PART_Icon.Visibility = Visibility.Collapsed;
				break;
			}
			InitializeButtons(buttons);
			PART_MessageContent.Content = content;
		}

		internal MessageBoxDlg(object content, string caption, string firstButtonContent, string secondButtonContent, MessageBoxImage icon, int neverShowAgain)
		{
			InitializeComponent();
			base.Owner = AppSolution.MainWindow;
			if (!string.IsNullOrEmpty(caption))
			{
				base.Title = caption;
			}
			switch (icon)
			{
			case MessageBoxImage.Hand:
				PART_Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Dialog_Error_48x48.png"));
				break;
			case MessageBoxImage.Exclamation:
				PART_Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Dialog_Warning_48x48.png"));
				break;
			case MessageBoxImage.Asterisk:
				PART_Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Dialog_Info_48x48.png"));
				break;
			default:
				PART_Icon.Visibility = Visibility.Collapsed;
				break;
			}
			// This form always offers exactly Yes and No; their captions are replaced below, but
			// clicking them still yields Yes or No.
			MessageBoxButtons buttons = MessageBoxButtons.Yes | MessageBoxButtons.No;
			InitializeButtons(buttons);
			if (neverShowAgain > 0)
			{
				// The int is cast without a range check, so any value above 2 acts like
				// NeverShowAgain both here and in NeverOP_Click.
				_neverShowOption = (NeverShowAgainOption)neverShowAgain;
				switch (_neverShowOption)
				{
				case NeverShowAgainOption.NeverOptimize:
					NeverShowAgainBox.Content = Strings.GetString("idsDontOptimizeAgain");
					break;
				default:
					NeverShowAgainBox.Content = Strings.GetString("EditingUI.NeverDisplayAgain");
					break;
				}
				NeverShowAgainBox.Visibility = Visibility.Visible;
				NeverShowAgainBox.IsChecked = false;
			}
			YesButton.Content = firstButtonContent;
			NoButton.Content = secondButtonContent;
			PART_MessageContent.Content = content;
		}

		internal MessageBoxDlg(object content, string caption, MessageBoxButtons buttons, MessageBoxImage icon, MBNeverShowAgainType neverShowAgainType, bool addIgnore)
		{
			InitializeComponent();
			base.Owner = AppSolution.MainWindow;
			if (!string.IsNullOrEmpty(caption))
			{
				base.Title = caption;
			}
			switch (icon)
			{
			case MessageBoxImage.Hand:
				PART_Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Dialog_Error_48x48.png"));
				break;
			case MessageBoxImage.Exclamation:
				PART_Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Dialog_Warning_48x48.png"));
				break;
			case MessageBoxImage.Asterisk:
				PART_Icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/NVResources;component/Image/Dialog_Info_48x48.png"));
				break;
			default:
				PART_Icon.Visibility = Visibility.Collapsed;
				break;
			}
			InitializeButtons(buttons);
			// Button_Click acts only on ModeChange; for any other non-zero type the check box
			// shows but nothing is saved.
			if (neverShowAgainType != 0)
			{
				NeverShowAgainBox.Content = Strings.GetString("EditingUI.NeverDisplayAgain");
				_neverShowAgainType = neverShowAgainType;
				NeverShowAgainBox.Visibility = Visibility.Visible;
				NeverShowAgainBox.IsChecked = false;
			}
			PART_MessageContent.Content = content;
			// addIgnore only caps the message width at 420; the Ignore button's visibility still
			// comes from the buttons flags.
			if (addIgnore)
			{
				PART_MessageContent.MaxWidth = 420.0;
			}
		}

		private void InitializeButtons(MessageBoxButtons buttons)
		{
			YesButton.Visibility = (((buttons & MessageBoxButtons.Yes) == 0) ? Visibility.Collapsed : Visibility.Visible);
			NoButton.Visibility = (((buttons & MessageBoxButtons.No) == 0) ? Visibility.Collapsed : Visibility.Visible);
			OKButton.Visibility = (((buttons & MessageBoxButtons.OK) == 0) ? Visibility.Collapsed : Visibility.Visible);
			CancelButton.Visibility = (((buttons & MessageBoxButtons.Cancel) == 0) ? Visibility.Collapsed : Visibility.Visible);
			CloseButton.Visibility = (((buttons & MessageBoxButtons.Close) == 0) ? Visibility.Collapsed : Visibility.Visible);
			IgnoreButton.Visibility = (((buttons & MessageBoxButtons.Ignore) == 0) ? Visibility.Collapsed : Visibility.Visible);
			// Tags carry the result each button returns: Ignore reports No and Close reports
			// Cancel, so callers see those values.
			YesButton.Tag = MessageBoxResult.Yes;
			NoButton.Tag = MessageBoxResult.No;
			IgnoreButton.Tag = MessageBoxResult.No;
			OKButton.Tag = MessageBoxResult.OK;
			CancelButton.Tag = MessageBoxResult.Cancel;
			CloseButton.Tag = MessageBoxResult.Cancel;
			// The order Yes, No, OK, Cancel, Close, Ignore picks the default: with OK | Cancel, OK
			// becomes default and takes focus, so Enter presses it.
			if (GetFirstVisibleElement(YesButton, NoButton, OKButton, CancelButton, CloseButton, IgnoreButton) is Button defaultButton)
			{
				defaultButton.IsDefault = true;
				SetValue(FocusManager.FocusedElementProperty, defaultButton);
			}
		}

		private FrameworkElement GetFirstVisibleElement(params FrameworkElement[] elements)
		{
			foreach (FrameworkElement firstElement in elements)
			{
				if (firstElement.Visibility == Visibility.Visible)
				{
					return firstElement;
				}
			}
			return null;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// An element without a MessageBoxResult tag leaves _result unchanged but still closes
			// the dialog.
			if (sender is FrameworkElement fwElement && fwElement.Tag != null && Enum.IsDefined(typeof(MessageBoxResult), fwElement.Tag))
			{
				_result = (MessageBoxResult)fwElement.Tag;
			}
			// HasValue skips saving when the check box is indeterminate.
			if (_neverShowAgainType != 0 && NeverShowAgainBox.IsChecked.HasValue)
			{
				switch (_neverShowAgainType)
				{
				case MBNeverShowAgainType.ModeChange:
					EditingSolution.Configuration.ConfirmDialog.ChangeVideoModeWanring = NeverShowAgainBox.IsChecked.Value;
					EditingSolution.Configuration.ConfirmDialog.LastChangeVideModeRet = (int)_result;
					break;
				}
			}
			Close();
		}

		/// <summary>
		/// Blocks until the dialog closes, then returns what Button_Click stored.
		/// </summary>
		internal MessageBoxResult ShowInternal()
		{
			ShowDialog();
			return _result;
		}

		private void NeverOP_Click(object sender, RoutedEventArgs e)
		{
			// The checked state is written as text such as "True" or "False".
			string setValue = NeverShowAgainBox.IsChecked.ToString();
			switch (_neverShowOption)
			{
			case NeverShowAgainOption.None:
				break;
			case NeverShowAgainOption.NeverOptimize:
				RegistryHelper.SetAISRNeverOptimizeAgain(setValue);
				break;
			default:
				RegistryHelper.SetNeverShowHEVC8KSoftwareNotify(setValue);
				break;
			}
		}
	}
}
