// Stand-in for the editing engine's CompositeItem: a group of items shown as one (PiP, title group).

using System.Collections.ObjectModel;
using System.Linq;

namespace SelleVan.Editing
{
    public class CompositeItem : SourceItem
    {
        private readonly ObservableCollection<VisualItem> _nestedItems = new ObservableCollection<VisualItem>();

        /// <summary>
        /// The items of the group, back to front.
        /// </summary>
        public ObservableCollection<VisualItem> NestedItems
        {
            get { return _nestedItems; }
        }

        /// <summary>
        /// The empty slots of the group still waiting for a clip.
        /// </summary>
        public ReadOnlyCollection<PlaceholderItem> PlaceholderItems
        {
            get { return new ReadOnlyCollection<PlaceholderItem>(_nestedItems.OfType<PlaceholderItem>().ToList()); }
        }

        /// <summary>
        /// The sounds of the group (speech or music kept with it), in the order they were added.
        /// </summary>
        public ReadOnlyCollection<AudioItem> AudioItems
        {
            get { return new ReadOnlyCollection<AudioItem>(_nestedItems.OfType<AudioItem>().ToList()); }
        }

        /// <summary>
        /// Builds the group's video or audio into an engine timeline group. The engine is absent here: nothing is built
        /// (the content's TimelineGroup is null).
        /// </summary>
        public TimelineGroupContent ToTimelineGroupContentCOM(SyncType syncType)
        {
            return new TimelineGroupContent(null);
        }

        public bool IsOnlyOnePlaceholderItem
        {
            get { return _nestedItems.Count == 1 && _nestedItems[0] is PlaceholderItem; }
        }

        /// <summary>
        /// The group is the content slot of a scene template (set by the template that made it).
        /// </summary>
        public bool IsSceneContent { get; set; }

        /// <summary>
        /// Puts <paramref name="newItem"/> in the place of <paramref name="oldItem"/>: same slot, start and length.
        /// Returns false when <paramref name="oldItem"/> is not in the group.
        /// </summary>
        public bool ReplaceItem(VisualItem oldItem, VisualItem newItem, bool basicEffectOnly)
        {
            int index = _nestedItems.IndexOf(oldItem);
            if (index < 0 || newItem == null)
            {
                return false;
            }
            newItem.StartTime = oldItem.StartTime;
            newItem.Duration = oldItem.Duration;
            newItem.GroupType = oldItem.GroupType;
            newItem.GroupID = oldItem.GroupID;
            _nestedItems[index] = newItem;
            return true;
        }

        /// <summary>Renders the composed frame at the given size; there is no renderer here, so none is made (null).</summary>
        public System.Windows.Media.Imaging.BitmapFrame GrabThumbnailDirectly(int width, int height)
        {
            return null;
        }
    }
}
