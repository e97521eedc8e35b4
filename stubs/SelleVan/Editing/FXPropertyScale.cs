// Stand-in for the editing engine's FXPropertyScale: a scale effect property; it keeps what is set and raises the change.

namespace SelleVan.Editing
{
    public class FXPropertyScale : FXProperty
    {
        private double _horizontal = 1;
        private double _vertical = 1;
        private double _minHorizontal;
        private double _maxHorizontal = 1;
        private double _minVertical;
        private double _maxVertical = 1;
        private double _defaultHorizontal = 1;
        private double _defaultVertical = 1;
        private bool _isProportion;
        private int _presetTemplate;

        public double Horizontal
        {
            get { return _horizontal; }
            set
            {
                RecordChange(_horizontal, value, v => Horizontal = v);
                _horizontal = value;
                OnPropertyChanged("Horizontal");
            }
        }

        public double Vertical
        {
            get { return _vertical; }
            set
            {
                RecordChange(_vertical, value, v => Vertical = v);
                _vertical = value;
                OnPropertyChanged("Vertical");
            }
        }

        public double MinHorizontal
        {
            get { return _minHorizontal; }
            set
            {
                _minHorizontal = value;
                OnPropertyChanged("MinHorizontal");
            }
        }

        public double MaxHorizontal
        {
            get { return _maxHorizontal; }
            set
            {
                _maxHorizontal = value;
                OnPropertyChanged("MaxHorizontal");
            }
        }

        public double MinVertical
        {
            get { return _minVertical; }
            set
            {
                _minVertical = value;
                OnPropertyChanged("MinVertical");
            }
        }

        public double MaxVertical
        {
            get { return _maxVertical; }
            set
            {
                _maxVertical = value;
                OnPropertyChanged("MaxVertical");
            }
        }

        public double DefaultHorizontal
        {
            get { return _defaultHorizontal; }
            set
            {
                _defaultHorizontal = value;
                OnPropertyChanged("DefaultHorizontal");
            }
        }

        public double DefaultVertical
        {
            get { return _defaultVertical; }
            set
            {
                _defaultVertical = value;
                OnPropertyChanged("DefaultVertical");
            }
        }

        public bool IsProportion
        {
            get { return _isProportion; }
            set
            {
                RecordChange(_isProportion, value, v => IsProportion = v);
                _isProportion = value;
                OnPropertyChanged("IsProportion");
            }
        }

        public int PresetTemplate
        {
            get { return _presetTemplate; }
            set
            {
                RecordChange(_presetTemplate, value, v => PresetTemplate = v);
                _presetTemplate = value;
                OnPropertyChanged("PresetTemplate");
            }
        }
    }
}
