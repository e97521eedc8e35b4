using System.Collections.Generic;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Helper.JobProcessing
{
    /// <summary>
    /// An entry of the job stack: jobs that run together, with the video quality set for all.
    /// </summary>
    public interface IRunnableJobContainer
    {
        IList<JobVMBase> Jobs { get; }
        double GlobalVideoQuality { get; set; }
    }
}
