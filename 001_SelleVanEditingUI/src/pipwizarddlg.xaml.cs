/*
 * Tool window that returns a true dialog result on OK only when its bound view model allows it.
 */
using System.Windows;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
	public partial class PipWizardDialog : ToolWindow
	{
		#region Constructor

		public PipWizardDialog()
		{
			InitializeComponent();
			this.Owner = AppSolution.MainWindow;
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.DataContext != null)
			{
				var vm = this.DataContext as PipWizardViewModel;
				// A missing view model or a null CurrentPipVM skips this check and the dialog
				// still closes with true; only an unusable CurrentPipVM keeps it open, after the
				// upgrade message.
				if ((vm != null) && (vm.PreviewViewModel.CurrentPipVM != null) && (!vm.PreviewViewModel.CurrentPipVM.CanUse))
				{
					PipWizardViewModel.ShowUpgradePipMessage();
					return;
				}
			}

			this.DialogResult = true;
			Close();
		}
		#endregion
	}
}
