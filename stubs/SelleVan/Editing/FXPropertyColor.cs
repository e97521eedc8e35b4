// Stand-in for the editing engine's FXPropertyColor: a colour effect property (Win32 COLORREF); it keeps what is set and raises the change.

namespace SelleVan.Editing
{
    public class FXPropertyColor : FXPropertyValue
    {
        protected override object BoxedValue
        {
            get { return Value; }
        }

        private uint _value;
        private uint _defaultValue;

        public uint Value
        {
            get { return _value; }
            set
            {
                RecordChange(_value, value, v => Value = v);
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public uint DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                _defaultValue = value;
                OnPropertyChanged("DefaultValue");
            }
        }
    }
}
