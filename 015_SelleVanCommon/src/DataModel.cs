/*
 * Base for bindable models: raises property-change notifications and exposes the WPF application's
 * dispatcher, or the calling thread's dispatcher when no application exists.
 */
using System.ComponentModel;
using System.Windows.Threading;
using System.Diagnostics;

namespace SelleVan.Common
{
    public class DataModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            // Skips raising when no handler has subscribed, since invoking a null event would
            // throw.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Every instance returns the same static dispatcher.
        /// </summary>
        public Dispatcher ModelDispatcher { get { return UIDispatcher; } }
        public static Dispatcher UIDispatcher
        {
            get
            {
                return (System.Windows.Application.Current != null) ?
                    System.Windows.Application.Current.Dispatcher :
                    Dispatcher.CurrentDispatcher;
            }
        }

        [Conditional("Debug")]
        protected void VerifyCalledOnUIThread()
        {
        }
    }
}
