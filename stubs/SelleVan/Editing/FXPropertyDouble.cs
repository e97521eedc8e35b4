// Stand-in for the editing engine's FXPropertyDouble: a number effect property with a range; it keeps what is set and raises the change.

namespace SelleVan.Editing
{
    public class FXPropertyDouble : FXPropertyValue
    {
        protected override object BoxedValue
        {
            get { return Value; }
        }

        private double _value;
        private double _min;
        private double _max;
        private double _defaultValue;

        public double Value
        {
            get { return _value; }
            set
            {
                RecordChange(_value, value, v => Value = v);
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public double Min
        {
            get { return _min; }
            set
            {
                _min = value;
                OnPropertyChanged("Min");
            }
        }

        public double Max
        {
            get { return _max; }
            set
            {
                _max = value;
                OnPropertyChanged("Max");
            }
        }

        public double DefaultValue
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
