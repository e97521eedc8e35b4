// Stand-in for the editing engine's KeyFrame: a property value fixed at a position (frames from the start of its effect); a change of its value is recorded in the open undo step.

namespace SelleVan.Editing
{
    public class KeyFrame : SelleVan.Common.DataModel
    {
        private long _position;
        private double _value;
        private bool _isSelected;

        public KeyFrame(long position)
        {
            _position = position;
            IsEnable = true;
        }

        public long Position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    NotifyPropertyChanged("Position");
                }
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                double old = _value;
                _value = value;
                if (old != value)
                {
                    SelleVan.Utilities.UndoRedo.History.Record(new SelleVan.Utilities.UndoRedo.DelegateUndoUnit(() => Value = old, () => Value = value));
                }
                NotifyPropertyChanged("Value");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsEnable { get; set; }

        /// <summary>
        /// A sticky key frame stays at the start or end of its effect when the effect is trimmed.
        /// </summary>
        public bool IsSticky { get; set; }

        /// <summary>
        /// Swaps the value with another key frame (a key frame dragged onto a sticky one hands over
        /// its value, and gets it back when dragged away again).
        /// </summary>
        public void Exchange(KeyFrame other)
        {
            if (other == null)
            {
                return;
            }
            double value = Value;
            Value = other.Value;
            other.Value = value;
        }

        public KeyFrame Clone()
        {
            return new KeyFrame(_position) { Value = _value, IsEnable = IsEnable, IsSticky = IsSticky };
        }
    }
}
