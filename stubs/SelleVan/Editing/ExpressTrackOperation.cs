// Stand-in for the editing engine's ExpressTrackOperation: easy-mode operations on the video track.

namespace SelleVan.Editing
{
    public class ExpressTrackOperation
    {
        private readonly Track _track;

        public ExpressTrackOperation(Track track)
        {
            _track = track;
        }

        public Track Track
        {
            get { return _track; }
        }

        /// <summary>
        /// Trims one edge of a storyboard item by offset frames; the items after it move so the
        /// storyboard keeps no gap.
        /// </summary>
        public void Trim(VisualItem item, long offset, bool isLeft, bool overwrite)
        {
            long oldEnd = item.EndTime;
            item.TrimEx(isLeft, offset, true);
            long shift = item.EndTime - oldEnd;
            if (_track != null && shift != 0)
            {
                _track.ShiftWithGroupedPiPs(oldEnd, shift);
            }
        }
    }
}
