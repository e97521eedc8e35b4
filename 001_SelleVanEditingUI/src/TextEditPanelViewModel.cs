/*
 * Holds the text item being edited and the open or closed edit status for binding, and raises
 * PropertyChanged when either is set. TextItem notifies on every set, but CurrentStatus only
 * notifies when its value changes. SetEditStatus goes through the property, so the same rule
 * applies to it.
 */
using System;
using System.ComponentModel;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The in-place text editor over the preview: the title or subtitle being edited and whether
    /// the editor is open.
    /// </summary>
    public class TextEditPanelViewModel : INotifyPropertyChanged, IDisposable
    {
        private TextItem _textItem;
        private EditStatus _currentStatus = EditStatus.Close;

        public event PropertyChangedEventHandler PropertyChanged;

        public TextItem TextItem
        {
            get { return _textItem; }
            set
            {
                _textItem = value;
                OnPropertyChanged("TextItem");
            }
        }

        public EditStatus CurrentStatus
        {
            get { return _currentStatus; }
            set
            {
                // Setting the status it already has raises no event, so calling
                // SetEditStatus(Close) twice notifies only once.
                if (_currentStatus != value)
                {
                    _currentStatus = value;
                    OnPropertyChanged("CurrentStatus");
                }
            }
        }

        public void SetEditStatus(EditStatus status)
        {
            CurrentStatus = status;
        }

        public void Dispose()
        {
            _textItem = null;
            // Clearing the event drops every subscriber, so a TextItem set after Dispose raises
            // nothing.
            PropertyChanged = null;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The local copy makes the null check and the call use the same delegate, even if a
            // subscriber is removed between them.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
