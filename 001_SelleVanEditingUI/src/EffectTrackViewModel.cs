using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The timeline's effect track (its first track), with the insert line shown while an effect
    /// is dragged over it.
    /// </summary>
    public class EffectTrackViewModel : TrackViewModel
    {
        private bool _shouldShowInsertline;

        public EffectTrackViewModel(EffectTrack track, TreeViewItemViewModel parent)
            : base(track, parent)
        {
        }

        public bool ShouldShowInsertline
        {
            get { return _shouldShowInsertline; }
            set
            {
                if (_shouldShowInsertline != value)
                {
                    _shouldShowInsertline = value;
                    OnPropertyChanged("ShouldShowInsertline");
                }
            }
        }
    }
}
