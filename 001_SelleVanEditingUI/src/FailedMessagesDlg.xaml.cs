/*
 * Shows a list of error entries under a title and subtitle; the window is its own data context, so
 * its XAML binds to these properties, and OK closes it.
 */
using System.Collections.Generic;
using System.Windows;

namespace SelleVan.EditingUI
{
    public partial class FailedMessagesDlg
    {
        public FailedMessagesDlg()
        {
            InitializeComponent();
            DataContext = this;
        }

        public string TitleName { get; set; }

        public string SubTitle { get; set; }

        public List<ErrorInfo> ListErrorInfo { get; set; }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
