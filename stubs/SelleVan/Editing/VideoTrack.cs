// Stand-in for the editing engine's VideoTrack: a video track with the audio track that belongs to it.

namespace SelleVan.Editing
{
    public class VideoTrack : Track
    {
        private AudioTrack _audioTrack;

        public AudioTrack AudioTrack
        {
            get { return _audioTrack; }
            set
            {
                _audioTrack = value;
                if (_audioTrack != null)
                {
                    _audioTrack.Parent = this;
                }
            }
        }
    }
}
