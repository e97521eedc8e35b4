/*
 * Holds the range and current value of a long job for a progress dialog and tells bindings when
 * the shown state changes. Minimum and Maximum are fixed by the constructor, and Value starts at
 * Minimum. Each setter stores the new value and raises PropertyChanged through OnPropertyChanged.
 * Value raises it only on a real change; the other setters raise it on every set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Data context of the progress dialogs: the range and current value of a long job, its text,
    /// and the command the dialog runs when the user cancels.
    /// </summary>
    public class ProgressEventViewModel<T> : INotifyPropertyChanged
    {
        private T _value;
        private string _text;
        private bool _isIndeterminate;
        private bool _isCancelEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public ProgressEventViewModel(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
            // The field is set directly, so construction raises no change event and the bar starts
            // at the low end of the range rather than at default(T).
            _value = minimum;
        }

        public T Minimum { get; private set; }

        public T Maximum { get; private set; }

        public T Value
        {
            get { return _value; }
            set
            {
                // The default equality of T decides, so setting Value to 5 twice raises one event.
                if (!EqualityComparer<T>.Default.Equals(_value, value))
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set
            {
                _isIndeterminate = value;
                OnPropertyChanged("IsIndeterminate");
            }
        }

        public bool IsCancelEnabled
        {
            get { return _isCancelEnabled; }
            set
            {
                _isCancelEnabled = value;
                OnPropertyChanged("IsCancelEnabled");
            }
        }

        /// <summary>
        /// Setting this raises no change event, so assign it before the dialog binds to it.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        protected void OnPropertyChanged(string propertyName)
        {
            // The local copy means a handler removed on another thread after the null check cannot
            // make the call fail on null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
