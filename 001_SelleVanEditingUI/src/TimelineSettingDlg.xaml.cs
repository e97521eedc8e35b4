/*
 * Code-behind for the timeline setting window, which makes itself owned by the main window. When
 * the pointer enters the tip image, it shows a popup with a name-sorted country list, and it
 * closes that popup once a country is picked. Either button closes the window after marking the
 * bound TimelineSetting complete or not.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for TimelineSettingDlg.xaml
    /// </summary>
    public partial class TimelineSettingDlg : ToolWindow
    {
        public TimelineSettingDlg()
        {
            InitializeComponent();
            this.Owner = AppSolution.MainWindow;
        }

        private void TipImage_MouseEnter(object sender, MouseEventArgs e)
        {
            Popup p = base.FindName("TipPopUp") as Popup;
            if (p != null)
            {
                if (p.Visibility != System.Windows.Visibility.Visible)
                {
                    // Setting IsOpen to false first when the popup is not visible lets the later
                    // IsOpen = true open it again.
                    p.IsOpen = false;
                }
                // The name sort is added only on the first hover, since later hovers find it
                // already present.
                if (CountryInfoList.Items.SortDescriptions.Count <= 0)
                {
                    SortDescription description = new SortDescription("Name", ListSortDirection.Ascending);
                    CountryInfoList.Items.SortDescriptions.Add(description);
                }
                // Clearing the selection raises SelectionChanged with a null item, which leaves
                // the popup open, so only the next real pick closes it.
                CountryInfoList.SelectedItem = null;

                p.IsOpen = true;
            }
        }

        private void CountryInfoList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Popup p = base.FindName("TipPopUp") as Popup;
            if (p != null)
            {
                if (p.IsOpen && CountryInfoList.SelectedItem != null)
                {
                    p.IsOpen = false;
                }
            }
        }

        private void OKButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Both buttons return DialogResult true, so callers tell OK from Advanced only by
            // IsComplete; the DataContext must be a TimelineSetting.
            DialogResult = true;
            (DataContext as TimelineSetting).IsComplete = true;
            this.Close();
        }

        private void AdvancedButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
            (DataContext as TimelineSetting).IsComplete = false;
            this.Close();
        }
    }
}
