/*
 * Base for data models that raise property-change notifications and keep the dispatcher of the
 * thread that constructed them. Derived classes call DoRaisePropertyChanged after changing state.
 * In debug builds they can call VerifyCalledOnUIThread to check that they run on that same thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Diagnostics;
using Ellemex.Framework.Picker.DataLibrary;
using Ellemex.Framework.Picker.ViewModels;

namespace Ellemex.Framework.Picker.DataModel
{
    public class DataModelBase : INotifyPropertyChanged
    {
        // This dispatch inherits from the CreationContext, which is the UI thread, because
        // this class is presumably instantiated on the UI thread.
        private Dispatcher dispatcher;

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        protected DataModelBase()
        {
            // Dispatcher.CurrentDispatcher creates a dispatcher for the calling thread if it has
            // none, so a model constructed on a worker thread captures that thread's dispatcher
            // instead.
            this.dispatcher = Dispatcher.CurrentDispatcher;
        }

        #region Properties

        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }
        #endregion

        #region Methods
        protected void DoRaisePropertyChanged(string propertyName)
        {
            // Handlers run synchronously on the calling thread; nothing is marshalled to the
            // stored dispatcher.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Conditional("DEBUG") drops calls to this method from callers compiled without DEBUG, so
        /// release builds skip the check entirely.
        /// </summary>
        [Conditional("DEBUG")]
        protected void VerifyCalledOnUIThread()
        {
            if (Dispatcher.CurrentDispatcher != this.dispatcher)
                throw new InvalidOperationException("Call must be made on UI thread.");
        }
        #endregion Private Methods
    }
}
