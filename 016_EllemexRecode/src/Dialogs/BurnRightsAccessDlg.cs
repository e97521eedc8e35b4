/*
 * Builds in code a message window about missing recorder rights, centered on its owner. It has one
 * OK button that closes it and carries no answer beyond the message.
 */
using System.Windows;
using System.Windows.Controls;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Tells that burning a disc needs rights the user does not have on the recorder.
    /// </summary>
    public class BurnRightsAccessDlg : Window
    {
        public BurnRightsAccessDlg()
        {
            Title = StringLoader.Load("idsBurnRightsAccessCaption");
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // IsCancel and IsDefault together let Enter and Escape both close the window.
            Button ok = new Button { Content = StringLoader.Load("idsOk"), IsCancel = true, IsDefault = true };
            ok.Click += (s, e) => Close();
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = StringLoader.Load("idsBurnRightsAccessMessage"), TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
