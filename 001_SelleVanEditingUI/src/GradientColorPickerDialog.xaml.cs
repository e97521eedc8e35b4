/*
 * This is a navigation dialog for editing a gradient colour. Back on the first window copies the
 * snapshot held in Tag into the DataContext view model and then goes back, which discards edits.
 * Apply only goes back, which keeps them.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;
using SelleVan.NVResources;
using Ellemex.Framework.UXLibrary.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// GradientColorPickerDialog.xaml 的交互逻辑
    /// </summary>
    public partial class GradientColorPickerDialog : NavigationToolWindow
    {
        public GradientColorPickerDialog()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(GradientColorPickerDialog_Loaded);
            // The main window is set as Owner because PrepareShow centres a first dialog on its
            // owner.
            this.Owner = AppSolution.MainWindow;
        }

        private void GradientColorPickerDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The check tests Tag, but RefreshUI is called on the DataContext view model.
            if(this.Tag is GradientColorViewModel)
            {
                (this.DataContext as GradientColorViewModel).RefreshUI();
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the first window restores here. GoBack closes with closeAll false, so OnClosed
            // just removes the window from DlgList and never calls RestoreData.
            if (this.IsFirstWindow())
            {
                this.RestoreData();
            }

            this.GoBack();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Apply skips the restore, so edits made in the view model remain.
            this.GoBack();
        }

        public override void PrepareShow()
        {
            base.PrepareShow();
            // An empty DlgList means no earlier dialog exists, so Back acts as Cancel.
            if (this.DlgList.Count == 0)
            {
                BackButton.Content = Strings.EditingUICancel;
            }
        }

        public override void RestoreData()
        {
            base.RestoreData();
            var savedValue = this.Tag as GradientColorViewModel;
            if(savedValue != null)
            {
                (this.DataContext as GradientColorViewModel).CopyFrom(savedValue);
            }
        }
    }
}
