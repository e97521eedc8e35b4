// Stand-in for the editing engine's FXPropertyPosition: a position effect property (0..1 of the frame); it keeps what is set and raises the change.

namespace SelleVan.Editing
{
    public class FXPropertyPosition : FXProperty
    {
        private double _valueX;
        private double _valueY;
        private double _minX;
        private double _maxX = 1;
        private double _minY;
        private double _maxY = 1;
        private double _defaultValueX;
        private double _defaultValueY;

        public double ValueX
        {
            get { return _valueX; }
            set
            {
                RecordChange(_valueX, value, v => ValueX = v);
                _valueX = value;
                OnPropertyChanged("ValueX");
            }
        }

        public double ValueY
        {
            get { return _valueY; }
            set
            {
                RecordChange(_valueY, value, v => ValueY = v);
                _valueY = value;
                OnPropertyChanged("ValueY");
            }
        }

        public double MinX
        {
            get { return _minX; }
            set
            {
                _minX = value;
                OnPropertyChanged("MinX");
            }
        }

        public double MaxX
        {
            get { return _maxX; }
            set
            {
                _maxX = value;
                OnPropertyChanged("MaxX");
            }
        }

        public double MinY
        {
            get { return _minY; }
            set
            {
                _minY = value;
                OnPropertyChanged("MinY");
            }
        }

        public double MaxY
        {
            get { return _maxY; }
            set
            {
                _maxY = value;
                OnPropertyChanged("MaxY");
            }
        }

        public double DefaultValueX
        {
            get { return _defaultValueX; }
            set
            {
                _defaultValueX = value;
                OnPropertyChanged("DefaultValueX");
            }
        }

        public double DefaultValueY
        {
            get { return _defaultValueY; }
            set
            {
                _defaultValueY = value;
                OnPropertyChanged("DefaultValueY");
            }
        }
    }
}
