/*
 * Code-behind for the theme-picking dialog. It is owned by the main window and records the
 * selected theme in its MovieWizardViewModel. On OK it closes with a true result, unless the
 * chosen theme cannot be used.
 */
using System.Windows;
using System.Windows.Controls;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for MovieWizardDlg.xaml
    /// </summary>
    public partial class MovieWizardDlg : ToolWindow
    {
        public MovieWizardDlg():
            base()
        {
            InitializeComponent();
            this.Owner = AppSolution.MainWindow;
        }

        /// <summary>
        /// Public so that MovieWizardHelper can call it with null arguments, which it never reads.
        /// If the theme's CanUse is false, the dialog stays open and shows an upgrade message for
        /// the theme's PackageAffiliation id. If there is no view model or no current theme, the
        /// dialog just closes with a true result.
        /// </summary>
        public void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                MovieWizardViewModel movieWizardVM = this.DataContext as MovieWizardViewModel;
                if (movieWizardVM != null && movieWizardVM.CurrentThemeViewModel != null)
                {
                    if (!movieWizardVM.CurrentThemeViewModel.CanUse)
                    {
                        int productId = movieWizardVM.CurrentThemeViewModel.PackageAffiliation;
                        movieWizardVM.ShowUpgradeThemeMessage(productId);
                        return;
                    }

                }
            }
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// The theme picked in either tree becomes the wizard's current theme.
        /// </summary>
        private void TemplateTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            MovieWizardViewModel movieWizardVM = this.DataContext as MovieWizardViewModel;
            MovieThemeViewModel theme = e.NewValue as MovieThemeViewModel;
            if (movieWizardVM != null && theme != null)
            {
                movieWizardVM.CurrentThemeViewModel = theme;
            }
        }

        private void MovieWizardTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Finds the template tab and sets the margin of its mainGrid to zero; if either
            // element is missing, the handler does nothing.
            FrameworkElement templateTabItem = MovieWizardTabControl.FindName("TemplateTabItem") as FrameworkElement;
            if (templateTabItem == null)
            {
                return;
            }

            FrameworkElement mainGrid = templateTabItem.FindChildByName("mainGrid");
            if (mainGrid != null)
            {
                mainGrid.Margin = new Thickness(0);
            }
        }
    }
}
