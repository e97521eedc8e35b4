/*
 * Code-behind for the trim tab view that limits trim value input to digits, "." and ":", as used
 * in time values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ellemex.Recode.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// Interaktionslogik für TrimTabControl.xaml
    /// </summary>
    public partial class TrimTabControl
    {
        public TrimTabControl()
        {
            InitializeComponent();
        }

        private void TrimValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int index = 0;
            // Text that is neither "." nor ":" nor a parsable integer is marked handled, which
            // rejects it.
            e.Handled = (e.Text != "." && e.Text != ":" && !int.TryParse(e.Text, out index));
        }

        private void TrimValue_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // WPF text boxes do not pass Space through PreviewTextInput, so Space is blocked at
            // key level instead.
            e.Handled = (e.Key == Key.Space);
        }
    }
}
