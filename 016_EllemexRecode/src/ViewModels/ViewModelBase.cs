using System.ComponentModel;
using System.Windows;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.JobProcessing;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// Base of the view models: a dependency object that also reports plain property changes and
    /// reaches the job stack the Locator holds.
    /// </summary>
    public abstract class ViewModelBase : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The job stack of the application.
        /// </summary>
        public RecodeJobStack JobStack
        {
            get { return Locator.Instance.JobStack; }
        }

        /// <summary>
        /// Tells the bindings that every property may have changed.
        /// </summary>
        public void ReportAllPropertiesChanged()
        {
            ReportPropertyChanged(string.Empty);
        }

        public void ReportPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
