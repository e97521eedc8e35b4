/*
 * Shows a fixed message with a single button that closes the window. The dialog keeps no result of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Tells that a UDF disc can't be read on Windows XP without a UDF reader.
    /// </summary>
    public class XpUdfAccessDlg : Window
    {
        public XpUdfAccessDlg()
        {
            Title = StringLoader.Load("idsDlgCaptionImportFailed");
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The one button is both default and cancel, so Enter and Esc press it just as a click
            // does.
            Button ok = new Button { Content = StringLoader.Load("idsOk"), IsCancel = true, IsDefault = true };
            // Closing here is needed because the button sets no dialog result itself.
            ok.Click += (s, e) => Close();
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = StringLoader.Load("idsXpUdfAccessMessage"), TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
