/*
 * Base for view models that are dependency objects and raise PropertyChanged. Both overloads lead
 * to one raise, so a caller can pass either a name or an existing args instance.
 */
using System.ComponentModel;
using System.Windows;

namespace Ellemex.Framework.Picker.ViewModels
{
    public class ViewModelBase : DependencyObject, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        protected void DoRaisePropertyChanged(string propertyName)
        {
            DoRaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void DoRaisePropertyChanged(PropertyChangedEventArgs e)
        {
            // Handlers run synchronously on the caller's thread.
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
    }
}
