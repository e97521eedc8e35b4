/*
 * Shows a message window owned by the main window, with a title, a message, an optional warning or
 * error badge and one or two buttons whose clicks set DialogResult to true or false.
 */
using System.Windows;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public partial class SpeechMessageDlg : ToolWindow
    {
        public SpeechMessageDlg(string title, string message, SpeechMessageIcon icon, string primaryText, string secondaryText = null)
        {
            InitializeComponent();

            Owner = AppSolution.MainWindow;

            TitleText.Text = title;
            MessageText.Text = message;

            // Each badge and its glyph are shown or hidden together; any icon value other than
            // Warning or Error leaves both pairs collapsed.
            WarningBadge.Visibility = icon == SpeechMessageIcon.Warning ? Visibility.Visible : Visibility.Collapsed;
            WarningGlyph.Visibility = WarningBadge.Visibility;
            ErrorBadge.Visibility = icon == SpeechMessageIcon.Error ? Visibility.Visible : Visibility.Collapsed;
            ErrorGlyph.Visibility = ErrorBadge.Visibility;

            PrimaryButton.Content = primaryText;

            // Passing null or empty collapses the second button, leaving only the primary choice.
            if (string.IsNullOrEmpty(secondaryText))
            {
                SecondaryButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                SecondaryButton.Content = secondaryText;
            }
        }

        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void SecondaryButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
