/*
 * Tool window owned by the main window that asks whether a drop-zone project is for Editing or
 * Authoring. Either button stores the choice in DropZoneProjectType and closes with DialogResult
 * true. When "remember" is checked, the choice is also saved to configuration, and the core is
 * notified with DropZoneOptionUpdated.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// ProjectTypeSelectionDlg.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectTypeSelectionDlg : Ellemex.Framework.UXLibrary.Controls.ToolWindow
    {
        public ProjectTypeSelectionDlg()
        {
            this.InitializeComponent();
            
            this.Owner = AppSolution.MainWindow as Window;
        }

        void OnDialogLoaded(object sender, RoutedEventArgs e)
        {
        }

        public DropZoneProjectType DropZoneProjectType
        {
            get;
            set;
        }

        private void EditingSelection_Click(object sender, RoutedEventArgs e)
        {
            DropZoneProjectType = DropZoneProjectType.Editing;
           
            CloseDialog();
        }

        private void AuthoringSelection_Click(object sender, RoutedEventArgs e)
        {
            DropZoneProjectType = DropZoneProjectType.Authoring;
            
            CloseDialog();
        }

        private void CloseDialog()
        {
            // IsChecked is a nullable bool, so both null and false skip saving the choice.
            if (RememberMySelection.IsChecked == true)
            {
                SelleVan.Common.AppSolution.Configuration.DropZone.DropZoneProjectType = DropZoneProjectType;
                SelleVan.Common.AppSolution.Configuration.Save();
                AMCMethods.CommandHandler(SelleVan.Common.AMCCommandId.DropZoneOptionUpdated, IntPtr.Zero, IntPtr.Zero);
            }

            // Both buttons give true, so callers must read DropZoneProjectType to learn which one
            // was chosen.
            this.DialogResult = true;
            Close();
        }
    }
}
