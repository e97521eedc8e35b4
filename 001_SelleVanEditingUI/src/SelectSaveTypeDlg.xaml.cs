/*
 * Dialog offering save as, package to folder or save as template, reporting the choice through
 * SaveAsOptionTypeResult. Each button stores its option and closes; closing any other way leaves
 * the Cancel set on load.
 */
using System.Windows;
using System.Windows.Controls;

using SelleVan.Common;
using Ellemex.Framework.UXLibrary.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for SelectSaveTypeDlg.xaml
    /// </summary>
    public partial class SelectSaveTypeDlg : ToolWindow
    {
        public SelectSaveTypeDlg()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            this.Owner = AppSolution.MainWindow;
        }
        private void SelectSaveTypeDlg_Loader(object sender, RoutedEventArgs e)
        {
            // Resetting to Cancel on load means closing with the window's close box reports
            // Cancel.
            SaveAsOptionTypeResult = SaveAsOptionType.Cancel;
        }

        public SaveAsOptionType SaveAsOptionTypeResult
        {
            get;
            set;
        }

        /// <summary>
        /// Collapsed rather than hidden, so the template button takes no layout space when it is
        /// not shown.
        /// </summary>
        public void ShowTemplateButton(bool isShow)
        {
            btnTemplateProject.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
        }

         

        private void btnSaveProject_Click(object sender, RoutedEventArgs e)
        {
            this.SaveAsOptionTypeResult = SaveAsOptionType.SaveAs;
            this.Close();
        }

        private void btnPackageProject_Click(object sender, RoutedEventArgs e)
        {
            this.SaveAsOptionTypeResult = SaveAsOptionType.PackageToFolder;
            this.Close();
        }
        
        private void btnTemplateProject_Click(object sender, RoutedEventArgs e)
        {
            this.SaveAsOptionTypeResult = SaveAsOptionType.SaveAsTemplate;
            this.Close();
        }
    }
}
