/*
 * A dialog owned by the main window; its delete and browse buttons both set DialogResult to true
 * and close it.
 */
namespace SelleVan.EditingUI
{
    using System.Windows;
    using System.Windows.Controls;
    using SelleVan.Common;

    public partial class FileMissDialog
    {
        public FileMissDialog()
        {
            InitializeComponent();
            // An owned window stays above its owner and is minimized with it.
            this.Owner = AppSolution.MainWindow;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }
    }

}
