using System.Collections.Generic;
using System.Linq;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The storyboard's clipboard: copies of the clips Copy or Cut took, which Paste puts back on the
    /// video track. The licence limits copy and cut as it does in the expert timeline
    /// (TimelineViewModel.CopyItems).
    /// </summary>
    public class EasyModeClipboard
    {
        private readonly List<VisualItem> _items = new List<VisualItem>();

        public bool HasItems
        {
            get { return _items.Count > 0; }
        }

        /// <summary>
        /// Takes copies of the clips; false when there are none or the licence refuses.
        /// </summary>
        public bool Copy(IList<VisualItem> clips)
        {
            if (clips.Count == 0 || LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Copy_Cut, false, true) <= 0)
            {
                return false;
            }
            _items.Clear();
            _items.AddRange(clips.Select(clip => clip.Clone() as VisualItem));
            return true;
        }

        /// <summary>
        /// Copies the clips, then takes them off the track (the clips after them close up) as one
        /// undo step.
        /// </summary>
        public void Cut(IList<VisualItem> clips, ExpressTrackOperation track, History history)
        {
            if (!Copy(clips))
            {
                return;
            }
            history.Start("UndoUnit_Cut", EditingViewSolution.OnTimelineChanged);
            track.Remove(clips);
            history.Commit();
        }

        /// <summary>
        /// Puts new copies of the clipboard's clips before the clip at the index, as one undo step.
        /// </summary>
        public void Paste(int index, ExpressTrackOperation track, History history)
        {
            if (!HasItems)
            {
                return;
            }
            history.Start("UndoUnit_Paste", EditingViewSolution.OnTimelineChanged);
            track.Add(index, _items.Select(item => item.Clone() as VisualItem).ToList(), true);
            history.Commit();
        }
    }
}
