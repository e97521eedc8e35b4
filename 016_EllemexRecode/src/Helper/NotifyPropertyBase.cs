using System.ComponentModel;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Base class for plain objects that report property changes to their bindings.
    /// </summary>
    public abstract class NotifyPropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        public void ReportPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Sets the field and reports the property when the value changed.
        /// </summary>
        protected void UpdateNotifyableProperty<T>(ref T field, T value, string propertyName)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            ReportPropertyChanged(propertyName);
        }

        /// <summary>
        /// Same as ReportPropertyChanged.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            ReportPropertyChanged(propertyName);
        }
    }
}
