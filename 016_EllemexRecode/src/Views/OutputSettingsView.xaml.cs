using System.Windows.Controls;

namespace Ellemex.Recode.Views
{
    /// <summary>
    /// The output settings of a job list (device, profile, quality, size, folder): its data
    /// context is the job list view model.
    /// </summary>
    public partial class OutputSettingsView : UserControl
    {
        public OutputSettingsView()
        {
            InitializeComponent();
        }
    }
}
