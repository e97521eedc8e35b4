// Stand-in for the editing engine's PlaceholderItem: an empty slot of a movie theme or template that a clip is dropped into; it carries effects like a clip.

namespace SelleVan.Editing
{
    public class PlaceholderItem : SourceItem
    {
        public PlaceholderItem()
        {
            ItemType = SelleVan.Movie.Interface.ItemType.PlaceholderItem;
        }

        /// <summary>
        /// Width to height of the slot as the template designed it (0: any).
        /// </summary>
        public double OriginalAR { get; set; }

        /// <summary>
        /// The item the slot stands in for in a nested template (e.g. a composite whose own slots it proxies); null for a plain slot.
        /// </summary>
        public VisualItem ProxyItem { get; set; }
    }
}
