using System.Windows.Controls;

namespace Ellemex.Recode.Views
{
    /// <summary>
    /// The plain view of a job list: its jobs, output settings, import progress, start and cancel;
    /// its data context is the job list view model.
    /// </summary>
    public partial class JobListView : UserControl
    {
        public JobListView()
        {
            InitializeComponent();
        }
    }
}
