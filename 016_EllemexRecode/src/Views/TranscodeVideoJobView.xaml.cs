/*
 * Backs one video transcoding job view. A click anywhere in it makes its DataContext the current
 * job, and stream selection changes are sent on to the TranscodeFileJobVM.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.Views
{
    /// <summary>
    /// Interaction logic for TranscodeVideoJobView.xaml
    /// </summary>
    public partial class TranscodeVideoJobView : UserControl
    {
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal Expander VideoDisclosure;

        public TranscodeVideoJobView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The preview event fires before child controls handle the click, so the job becomes
        /// current even when a child control handles the click itself.
        /// </summary>
        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Locator.Instance.MasterVM.CurrentJobViewModel = DataContext as ViewModels.JobVMBase;
        }

        private void OnStreamSelectionChanged(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModels.TranscodeFileJobVM).StreamSelectionChanged();
        }
    }
}
