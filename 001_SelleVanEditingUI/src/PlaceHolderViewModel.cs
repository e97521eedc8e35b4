using System.Windows;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// A placeholder of a movie theme or template on the timeline: the slot a clip is dropped into,
    /// shown and edited like a clip.
    /// </summary>
    public class PlaceHolderViewModel : SourceItemViewModel
    {
        public PlaceHolderViewModel(PlaceholderItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
        }

        /// <summary>
        /// The slot number is shown while the placeholder belongs to a theme or template group; outside
        /// any group it is hidden (the placeholder then means nothing by itself).
        /// </summary>
        public Visibility IsShowNumber
        {
            get { return DataModel != null && DataModel.GroupType != ItemGroupType.None ? Visibility.Visible : Visibility.Hidden; }
        }
    }
}
