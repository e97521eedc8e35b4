// Stand-in for the editing engine's FXPropertyLong: a whole-number effect property with a range; it keeps what is set and raises the change.

namespace SelleVan.Editing
{
    public class FXPropertyLong : FXPropertyValue
    {
        protected override object BoxedValue
        {
            get { return Value; }
        }

        private int _value;
        private int _min;
        private int _max;
        private int _step = 1;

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

        public int Min
        {
            get { return _min; }
            set
            {
                _min = value;
                OnPropertyChanged("Min");
            }
        }

        public int Max
        {
            get { return _max; }
            set
            {
                _max = value;
                OnPropertyChanged("Max");
            }
        }

        /// <summary>
        /// Amount one click of the arrows changes the value by.
        /// </summary>
        public int Step
        {
            get { return _step; }
            set
            {
                _step = value;
                OnPropertyChanged("Step");
            }
        }
    }
}
