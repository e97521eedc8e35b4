using System.Text;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Helper.Logs
{
    /// <summary>
    /// Text of a job for the log.
    /// </summary>
    public static class EncodingJobsLog
    {
        /// <summary>
        /// Title, source and target of the job ("no job" for null).
        /// </summary>
        public static string GetJobBriefInfo(RecodeJob job)
        {
            if (job == null)
            {
                return "no job";
            }
            return string.Format("'{0}' ({1} -> {2})", job.Title, job.MediaSourcePath, job.TargetPath);
        }

        /// <summary>
        /// The brief information plus media type, state, device and profile.
        /// </summary>
        public static string GetJobInfo(RecodeJob job)
        {
            if (job == null)
            {
                return "no job";
            }
            StringBuilder sb = new StringBuilder(GetJobBriefInfo(job));
            sb.AppendFormat(", media type {0}, state {1}", job.MediaType, job.State);
            if (job.Device != null)
            {
                sb.AppendFormat(", device {0}", job.Device.Name);
            }
            if (job.BaseProfile != null)
            {
                sb.AppendFormat(", profile {0}", job.BaseProfile.ProfileName);
            }
            return sb.ToString();
        }
    }
}
