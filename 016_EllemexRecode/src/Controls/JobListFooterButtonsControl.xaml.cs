/*
 * Loads the footer button layout for job lists from its XAML, with no further code-behind logic.
 */
using System.Windows.Controls;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// Interaction logic for JobListFooterButtonsControl.xaml
    /// </summary>
    public partial class JobListFooterButtonsControl
    {
        public JobListFooterButtonsControl()
        {
            InitializeComponent();
        }
    }
}
