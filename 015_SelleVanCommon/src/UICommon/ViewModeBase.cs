using System;
using System.ComponentModel;
using System.Windows;

namespace SelleVan.Common
{
    /// <summary>
    /// Implements a base Model for the wpf frontend
    /// </summary>
    public abstract class ViewModeBase : DependencyObject, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Occurs when a property of the model has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the unique identifier that is used for UI Automation tools to
        /// identify specific instances of the control at runtime.
        /// </summary>
        /// <returns>The identifier that is used by UI Automation to identify specific
        /// instances of the control.</returns>
        public virtual string AutomationId
        {
            get { return String.Empty; }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the underlying resources
        /// </summary>
        public void Dispose()
        {
            // Passing true lets derived classes release managed resources as well as unmanaged
            // ones.
            Dispose(true);
            // No finalizer exists here, but this stops any finalizer a derived class adds from
            // running after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the underlying resources
        /// </summary>
        /// <param name="disposing">True if called by the Dispose method. False if called by the destructor.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion //IDisposable Member

        /// <summary>
        /// Marks a property in the model as changed. This Method should be called
        /// for each changed property to enable updates of the UI
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The event is null when nothing is subscribed, and raising it unchecked would throw a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                // Bindings refresh only the property whose name matches propertyName.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
