using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The short forms the preview and property panels call on timeline items: removing an item with the
    /// track's default operation, and linking a clip to an engine item that has no view model of its own
    /// on hand (the kept audio of a replaced placeholder).
    /// </summary>
    public static class ItemViewModelExtensions
    {
        /// <summary>
        /// Removes the item from its track with TrackOperateMode.Default.
        /// </summary>
        public static void RemoveItSelf(this VisualItemViewModel item)
        {
            if (item != null)
            {
                item.RemoveItSelf(TrackOperateMode.Default);
            }
        }

        /// <summary>
        /// Links the clip's engine item and <paramref name="other"/> in both directions.
        /// </summary>
        public static void LinkedSourceItem(this SourceItemViewModel item, SourceItem other)
        {
            SourceItem source = item != null ? item.DataModel as SourceItem : null;
            if (source == null || other == null)
            {
                return;
            }
            source.LinkedItem = other;
            other.LinkedItem = source;
        }
    }
}
