using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// The titles of a media source.
    /// </summary>
    public static class MediaSourceExtensions
    {
        /// <summary>
        /// The stream containers (titles) of the media source, depth first; with enabledOnly only
        /// the chosen ones.
        /// </summary>
        public static IEnumerable<IStreamContainer> MediaTitles(this IMediaSource mediaSource, bool enabledOnly)
        {
            if (mediaSource == null)
            {
                return Enumerable.Empty<IStreamContainer>();
            }
            return mediaSource.Descendants().OfType<IStreamContainer>().Where(t => !enabledOnly || t.Enabled).ToList();
        }
    }
}
