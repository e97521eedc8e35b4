/*
 * Builds a small message window in code, titled with the application name and centered on the
 * screen. Its single OK button is both default and cancel, so Enter, Escape or a click closes it.
 */
using System.Windows;
using System.Windows.Controls;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Tells a second start that the program is already running.
    /// </summary>
    public class AlreadyRunningDlg : Window
    {
        public AlreadyRunningDlg()
        {
            Title = App.ApplicationName;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Being both IsDefault and IsCancel, the one button answers to Enter and to Escape.
            Button ok = new Button { Content = StringLoader.Load("idsOk"), IsCancel = true, IsDefault = true };
            ok.Click += (s, e) => Close();
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = StringLoader.Load("idsAlreadyRunning"), TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
