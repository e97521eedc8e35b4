// Stand-in for the editing engine's Marker: a clip, beat or chapter marker at a position (frames from the start of its item).

namespace SelleVan.Editing
{
    public class Marker : SelleVan.Common.DataNode
    {
        private long _position;
        private ClipMarkerType _markerType;

        public Marker(long position)
            : this(ClipMarkerType.RhythmDetect, position)
        {
        }

        public Marker(ClipMarkerType markerType, long position)
        {
            _markerType = markerType;
            _position = position;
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
                    NotifyPropertyChanged("UIPosition");
                }
            }
        }

        /// <summary>
        /// Position as the views place it.
        /// </summary>
        public double UIPosition
        {
            get { return _uiPosition; }
            set
            {
                _uiPosition = value;
                NotifyPropertyChanged("UIPosition");
            }
        }

        private double _uiPosition;

        /// <summary>
        /// A marker outside the shown part of its item is disabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }

        private bool _isEnabled = true;

        public ClipMarkerType MarkerType
        {
            get { return _markerType; }
            set
            {
                _markerType = value;
                NotifyPropertyChanged("MarkerType");
            }
        }
    }
}
