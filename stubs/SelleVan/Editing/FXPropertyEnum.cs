// Stand-in for the editing engine's FXPropertyEnum: an effect property that picks one of named items; it keeps what is set and raises the change.

namespace SelleVan.Editing
{
    public class FXPropertyEnum : FXPropertyValue
    {
        protected override object BoxedValue
        {
            get { return Value; }
        }

        private int _value;
        private System.Collections.Generic.List<string> _items = new System.Collections.Generic.List<string>();

        public int Value
        {
            get { return _value; }
            set
            {
                RecordChange(_value, value, v => Value = v);
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public System.Collections.Generic.List<string> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }
    }
}
