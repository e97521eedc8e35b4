/*
 * Code-behind for a tool-window dialog owned by the main window. Creating it publishes
 * NotifyCloseModelessDialogEvent with empty arguments, and the OK button sets DialogResult to true
 * before closing; no other result is set in this code.
 */
using System.Windows;
using System.Windows.Controls;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for SetDurationDlg.xaml
    /// </summary>
    public partial class SetDurationDlg : ToolWindow
    {
        #region Initialization
        public SetDurationDlg()
        {
            InitializeComponent();

            this.Owner = AppSolution.MainWindow;

            AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(System.EventArgs.Empty);
        }
        #endregion
        #region Event Handlers

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        #endregion

    }

}
