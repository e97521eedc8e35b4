/*
 * Base for view models: records the dispatcher of the creating thread, raises property-change
 * notifications, and runs the DoWhenClosed action when told the view has closed. HandleError
 * starts as a no-op, so callers can invoke it without a null check. Dispose only calls OnDispose,
 * which subclasses override to release their resources.
 */
namespace MITETOR.Utils.Client.Abstract
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Threading;
    using MITETOR.Utils.Client.Interface;

    public abstract class ViewModelBase : IViewModel
    {
        protected Dispatcher MainThread
        {
            get;
            set;
        }

        protected ViewModelBase()
        {
            // The thread that constructs the view model is taken as its UI thread.
            MainThread = Dispatcher.CurrentDispatcher;
            HandleError = (string msg, Exception ex, bool feedback) => { };
        }

        // IViewModel members
        public Action<string, Exception, bool> HandleError
        {
            get;
            set;
        }
        public Action DoWhenClosed
        {
            get;
            set;
        }
        public virtual void ViewDidLoad()
        {
        }
        public virtual void ViewDidClose()
        {
            if (null != DoWhenClosed)
            {
                DoWhenClosed();
            }
        }

        public virtual string DisplayName
        {
            get;
            protected set;
        }
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Checks the name against this object's public properties. Because of the Conditional
            // attribute, the method and every call to it vanish from non-DEBUG builds.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                // Throws only when ThrowOnInvalidPropertyName returns true. It defaults to false,
                // so a subclass overrides it to make a bad name fail loudly.
                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }
        protected virtual bool ThrowOnInvalidPropertyName
        {
            get;
            private set;
        }

        // INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe between the null check
            // and the call from invoking a null delegate.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        // IDisposable memebrs
        public void Dispose()
        {
            OnDispose();
        }

        protected virtual void OnDispose()
        {
            // Do nothing here, adopters may override this method to performa cleanup of resources
        }
    }
}
