using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Helper.Serializer
{
    /// <summary>
    /// Keeps which items of a media source are chosen (titles, streams) in the job, and puts the
    /// choice back into the media source.
    /// </summary>
    public static class MediaSourceItemSerializer
    {
        /// <summary>
        /// Stores the Enabled state of every item under its unique id.
        /// </summary>
        public static void Write(IMediaSource mediaSource, RecodeJob job)
        {
            if (mediaSource == null || job == null)
            {
                return;
            }
            job.ItemSelection.Clear();
            foreach (IItem item in mediaSource.Descendants())
            {
                if (!string.IsNullOrEmpty(item.UniqueId))
                {
                    job.ItemSelection[item.UniqueId] = item.Enabled;
                }
            }
        }

        /// <summary>
        /// Sets the Enabled state of the items the job has a choice for.
        /// </summary>
        public static void Read(IMediaSource mediaSource, RecodeJob job)
        {
            if (mediaSource == null || job == null)
            {
                return;
            }
            foreach (IItem item in mediaSource.Descendants())
            {
                bool enabled;
                if (!string.IsNullOrEmpty(item.UniqueId) && job.ItemSelection.TryGetValue(item.UniqueId, out enabled) && item.CanChangeEnabled)
                {
                    item.Enabled = enabled;
                }
            }
        }
    }
}
