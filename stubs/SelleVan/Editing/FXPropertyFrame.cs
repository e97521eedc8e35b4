// Stand-in for the editing engine's FXPropertyFrame: an effect property that picks a frame picture; it keeps what is set and raises the change.

namespace SelleVan.Editing
{
    public class FXPropertyFrame : FXPropertyValue
    {
        protected override object BoxedValue
        {
            get { return Value; }
        }

        private int _valueIndex;
        private string _value;
        private string _mTContent;
        private System.Collections.Generic.List<string> _items = new System.Collections.Generic.List<string>();

        public int ValueIndex
        {
            get { return _valueIndex; }
            set
            {
                RecordChange(_valueIndex, value, v => ValueIndex = v);
                _valueIndex = value;
                OnPropertyChanged("ValueIndex");
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                RecordChange(_value, value, v => Value = v);
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public string MTContent
        {
            get { return _mTContent; }
            set
            {
                RecordChange(_mTContent, value, v => MTContent = v);
                _mTContent = value;
                OnPropertyChanged("MTContent");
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
