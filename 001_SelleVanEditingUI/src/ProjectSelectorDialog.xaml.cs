using System.Windows;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Asked when switching to the expert view while both views hold a movie: go on with the movie of
    /// the storyboard (converted to the timeline) or open the former timeline movie again.
    /// </summary>
    public partial class ProjectSelectorDialog : ToolWindow
    {
        public ProjectSelectorDialog()
        {
            InitializeComponent();
            Owner = AppSolution.MainWindow;
        }

        /// <summary>
        /// True when the former timeline movie is to be opened; read after the dialog closed with OK.
        /// </summary>
        public bool IsOpenFormerProject { get; private set; }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            IsOpenFormerProject = OpenFormerOption.IsChecked == true;
            DialogResult = true;
        }
    }
}
