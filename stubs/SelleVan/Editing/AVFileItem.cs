// Stand-in for the editing engine's AVFileItem: a clip of a video or audio file on a track, with the stream of the file it plays.

namespace SelleVan.Editing
{
    public class AVFileItem : MediaItem
    {
        private int _streamIndex;

        public int StreamIndex
        {
            get { return _streamIndex; }
            set
            {
                if (_streamIndex != value)
                {
                    _streamIndex = value;
                    NotifyPropertyChanged("StreamIndex");
                }
            }
        }
    }
}
