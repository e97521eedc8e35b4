// Stand-in for the editing engine's Chapter: a named chapter mark at a frame of the movie.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class Chapter : DataModel
    {
        private string _name;
        private long _position;
        private bool _isEnabled = true;

        public Chapter(long position, string name)
        {
            _position = position;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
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

        /// <summary>
        /// Moves the chapter to the wanted frame, not before the start of the movie, and gives the
        /// frame it got.
        /// </summary>
        public long TryNewPosition(long wanted)
        {
            Position = System.Math.Max(0, wanted);
            return Position;
        }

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
    }
}
