/*
 * Hosts the XAML-defined editing view for a single video job and exposes its data context as a
 * MediaContentJobVM.
 */
using System.Windows;
using System.Windows.Controls;

using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// Interaction logic for IndividualVideoEditControl.xaml
    /// </summary>
    public partial class IndividualVideoEditControl
    {
        public IndividualVideoEditControl()
        {
            InitializeComponent();
        }

        public MediaContentJobVM JobViewModel
        {
            // Returns null when the data context is unset or is of another type.
            get { return DataContext as MediaContentJobVM; }
        }
    }
}
