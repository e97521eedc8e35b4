// Stand-in for the editing engine's FXPropertyBool: a yes/no effect property; it keeps what is set and raises the change.

namespace SelleVan.Editing
{
    public class FXPropertyBool : FXPropertyValue
    {
        protected override object BoxedValue
        {
            get { return Value; }
        }

        private bool _value;

        public bool Value
        {
            get { return _value; }
            set
            {
                RecordChange(_value, value, v => Value = v);
                _value = value;
                OnPropertyChanged("Value");
            }
        }
    }
}
