/*
 * Wraps a list of media items and returns either that list or a filtered copy of it.
 */
using System.Collections.Generic;
using MITETOR.WebCommunity.Core.Interfaces;
using System;
using System.Linq;

namespace MITETOR.WebCommunity.Core.Model
{
    public class MediaItemCollection : IMediaItemCollection<IMediaItem>
    {
        private IList<IMediaItem> MediaItems { get; set; }

        public MediaItemCollection(IList<IMediaItem> mediaItems)
        {
            MediaItems = mediaItems;
        }

        public IList<IMediaItem> GetMediaItems(Predicate<IMediaItem> pred)
        {
            // A null predicate returns the stored list itself, not a copy, so changes the caller
            // makes show up in this collection.
            if (pred == null)
            {
                return MediaItems;
            }
            else return GetFilteredMediaItems(pred);
        }

        private IList<IMediaItem> GetFilteredMediaItems(Predicate<IMediaItem> pred)
        {
            // Builds a new list in the original order. For example, with three items where pred
            // matches only the second, the result holds that one item.
            return MediaItems.Where<IMediaItem>(item => pred(item)).ToList();
        }
    }
}
