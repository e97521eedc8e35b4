using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// The thumbnails of the jobs' media sources, made once per job from the source's bitmap.
    /// </summary>
    public static class ThumbnailCache
    {
        private static readonly ConditionalWeakTable<MediaContentJobVM, BitmapImage> _thumbs = new ConditionalWeakTable<MediaContentJobVM, BitmapImage>();

        /// <summary>
        /// The thumbnail of the job's media source; null when it has none.
        /// </summary>
        public static BitmapImage GetThumb(MediaContentJobVM job)
        {
            if (job == null || job.MediaSource == null || job.MediaSource.Thumbnail == null)
            {
                return null;
            }
            BitmapImage thumb;
            if (!_thumbs.TryGetValue(job, out thumb))
            {
                thumb = BitmapUtils.BitmapToBitmapImage(job.MediaSource.Thumbnail);
                _thumbs.Add(job, thumb);
            }
            return thumb;
        }
    }
}
