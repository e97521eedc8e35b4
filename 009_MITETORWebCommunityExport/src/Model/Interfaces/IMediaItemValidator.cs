using System.Collections.Generic;
using MITETOR.WebCommunity.Core.Interfaces;

namespace MITETOR.WebCommunity.Export.Model.Interfaces
{
    /// <summary>
    /// Checks media items against a community's limits.
    /// </summary>
    public interface IMediaItemValidator
    {
        void ValidateMediaItems(IList<IMediaItem> items, ICommunity community);
        bool IsReadyForUpload(IMediaItem mediaItem);
    }
}
