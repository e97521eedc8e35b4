/*
 * Color picker tool window owned by the application's main window. Every close, whether from its
 * button or any other path, runs the cancel button's command when one is bound.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for EditProperty_ColorPickerWindow.xaml
    /// </summary>
    public partial class ColorPickerWindow : ToolWindow
    {
        public ColorPickerWindow()
        {
            InitializeComponent();
            this.Owner = AppSolution.MainWindow;
        }

        /// <summary>
        /// Only closes the window; the cancel command runs from OnClosing rather than here, so it
        /// is not executed twice.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.CancelButton.Command != null)
            {
                this.CancelButton.Command.Execute(null);
            }
        }
    }
}
