using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Shown while a path scan runs longer than a second: an endless progress bar and an abort
    /// button bound to the scanner's AbortScannerCommand.
    /// </summary>
    public class PathScanWaitDlg : Window
    {
        public PathScanWaitDlg()
        {
            Title = StringLoader.Load("idsImportingMediaFiles");
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Button abort = new Button { Content = StringLoader.Load("idsCancel"), IsCancel = true };
            abort.SetBinding(Button.CommandProperty, new Binding("AbortScannerCommand"));

            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Width = 300, Height = 16 });
            panel.Children.Add(abort);
            Content = panel;
        }
    }
}
