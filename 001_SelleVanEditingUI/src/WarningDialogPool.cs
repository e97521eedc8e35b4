/*
 * Shows a warning about seamless music rhythm detection with a "never display again" check box,
 * unless configuration already records that the user turned it off. After the dialog closes the
 * box's state is written back to configuration and saved.
 */
using System.Windows;
using System.Windows.Controls;

using SelleVan.Editing;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public static class WarningDialogPool
    {
        public static void ShowSeamlessMusicDurationChangeRhythmDetectDlg()
        {
            // True means the user chose not to see this warning again.
            if (EditingSolution.Configuration.ConfirmDialog.SeamlessMusicRhythmDetectWarning)
            {
                return;
            }

            StackPanel cont = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(20, 0, 0, 0)
            };

            TextBlock tb = new TextBlock();
            tb.Text = Strings.GetString("EditingUI.MessageSeamlessMusicRhythmDetectWarning");
            tb.TextWrapping = TextWrapping.Wrap;
            cont.Children.Add(tb);

            CheckBox cb = new CheckBox();
            cb.Content = Strings.GetString("EditingUI.NeverDisplayAgain");
            cb.Name = "NeverShowAgain";
            cb.IsChecked = false;
            cb.Margin = new Thickness(0, 20, 0, 0);
            cont.Children.Add(cb);

            var dlgRet = MessageBox.Show(cont, null, MessageBoxButtons.OK, MessageBoxImage.Warning);
            // Reads the check box back by its index 1 in the panel; a null state skips saving,
            // while unchecked writes false and still saves.
            if (((CheckBox)cont.Children[1]).IsChecked != null)
            {
                EditingSolution.Configuration.ConfirmDialog.SeamlessMusicRhythmDetectWarning = 
                    (bool)((CheckBox)cont.Children[1]).IsChecked;
                EditingSolution.Configuration.Save();
            }
        }
    }
}
