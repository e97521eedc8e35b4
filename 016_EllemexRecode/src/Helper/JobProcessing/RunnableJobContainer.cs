using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Helper.JobProcessing
{
    /// <summary>
    /// A job stack entry holding the jobs started together from a job list.
    /// </summary>
    public class RunnableJobContainer : IRunnableJobContainer, IDisposable
    {
        public RunnableJobContainer()
        {
            Jobs = new ObservableCollection<JobVMBase>();
        }

        public IList<JobVMBase> Jobs { get; private set; }

        public double GlobalVideoQuality { get; set; }

        public void Dispose()
        {
            foreach (JobVMBase job in Jobs)
            {
                job.Dispose();
            }
            Jobs.Clear();
        }
    }
}
