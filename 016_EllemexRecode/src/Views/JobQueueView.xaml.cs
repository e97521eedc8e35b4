using System.Windows.Controls;

namespace Ellemex.Recode.Views
{
    /// <summary>
    /// The queue: the started entries of the job stack with each job's state.
    /// </summary>
    public partial class JobQueueView : UserControl
    {
        public JobQueueView()
        {
            InitializeComponent();
        }
    }
}
