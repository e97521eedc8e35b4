// Stand-in for the editing engine's FXPropertySpeed: how a speed change treats the gap it opens and the clip's linked audio; it keeps what is set.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class FXPropertySpeed : FXProperty
    {
        private bool _isAutoFillGap;
        private TrackOperateMode _fillMode = TrackOperateMode.Default;
        private LinkedAudioBehavior _linkedAudioBehavior;

        public bool IsAutoFillGap
        {
            get { return _isAutoFillGap; }
            set
            {
                RecordChange(_isAutoFillGap, value, v => IsAutoFillGap = v);
                _isAutoFillGap = value;
                OnPropertyChanged("IsAutoFillGap");
            }
        }

        public TrackOperateMode FillMode
        {
            get { return _fillMode; }
            set
            {
                RecordChange(_fillMode, value, v => FillMode = v);
                _fillMode = value;
                OnPropertyChanged("FillMode");
            }
        }

        public LinkedAudioBehavior LinkedAudioBehavior
        {
            get { return _linkedAudioBehavior; }
            set
            {
                RecordChange(_linkedAudioBehavior, value, v => LinkedAudioBehavior = v);
                _linkedAudioBehavior = value;
                OnPropertyChanged("LinkedAudioBehavior");
            }
        }
    }
}
