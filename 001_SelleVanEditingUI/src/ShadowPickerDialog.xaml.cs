/*
 * This is a navigation dialog for editing a text shadow. Back on the first window restores the
 * parent font model's shadow and then goes back. Apply only goes back and keeps the edits.
 */
using System.Windows;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// ShadowPickerDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ShadowPickerDialog : NavigationToolWindow
    {
        public ShadowPickerDialog()
        {
            InitializeComponent();
            this.Owner = Common.AppSolution.MainWindow;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // GoBack's close leaves OnClosed without a restore, so the first window must restore
            // explicitly before going back.
            if(this.IsFirstWindow())
            {
                this.RestoreData();
            }
            this.GoBack();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            this.GoBack();
        }

        public override void PrepareShow()
        {
            base.PrepareShow();
            if(this.DlgList.Count == 0)
            {
                // With no earlier dialog in DlgList, Back is labelled as Cancel.
                BackButton.Content = Strings.EditingUICancel;
            }
        }

        public override void RestoreData()
        {
            base.RestoreData();
            ShadowValueViewModel model = this.DataContext as ShadowValueViewModel;
            FontPropertyViewModel fontModel = model.Parent;
            // The restore acts on the parent font model, not on the shadow model. It then sets
            // TextPropertyChanged to true to flag the text properties as changed.
            fontModel.RestoreShadow();
            fontModel.TextPropertyChanged = true;
        }
    }//End class
}//End namespace
