/*
 * A modal dialog that asks where to insert subtitles. The Insert button closes it with a true
 * result, and SelectedPosition reads the chosen option. SpeechLanguageOption pairs a display name
 * with a code.
 */
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;
using SelleVan.NVResources;
using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for InsertSubtitleDlg.xaml
    /// </summary>
    public partial class InsertSubtitleDlg : ToolWindow
    {
        public InsertSubtitleDlg()
        {
            InitializeComponent();
            this.Owner = AppSolution.MainWindow;
        }

        public InsertSubtitlePosition SelectedPosition
        {
            // Any state other than checked, including null, means FromBeginning.
            get { return (FromPlayheadOption.IsChecked == true) ? InsertSubtitlePosition.FromPlayhead : InsertSubtitlePosition.FromBeginning; }
        }

        private void InsertButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }

    public class SpeechLanguageOption
    {
        public string DisplayName { get; set; }
        public string Code { get; set; }

        public override string ToString()
        {
            // Controls that render items through ToString show the display name.
            return this.DisplayName;
        }
    }
}
