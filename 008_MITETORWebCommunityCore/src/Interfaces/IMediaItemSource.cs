using System;
using System.Collections.Generic;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Hands out the media items, all of them or those the predicate accepts.
    /// </summary>
    public interface IMediaItemSource
    {
        IList<IMediaItem> GetMediaItems(Predicate<IMediaItem> pred = null);
    }
}
