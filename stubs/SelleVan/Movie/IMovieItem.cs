// Stand-in for the movie model's IMovieItem: an item of a movie, seen through the item that stands for it on the timeline.

namespace SelleVan.Movie.Interface
{
    public interface IMovieItem
    {
        /// <summary>
        /// The item shown for this one (itself for a plain item).
        /// </summary>
        object GetVirtualItem { get; }

        /// <summary>
        /// What kind of item it is (asset clip, composite, transition, ...).
        /// </summary>
        ItemType ItemType { get; }
    }
}
