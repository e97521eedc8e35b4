using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.Logs;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// In order to edit jobs that are not visible on the job list, these job view models have to be managed in a list.
    /// </summary>
    public class EditableJobs
    {
        #region Properties

        public ObservableCollection<JobVMBase> Items { get; private set; }

        #endregion

        #region Constructor

        public EditableJobs()
        {
            Items = new ObservableCollection<JobVMBase>();
        }

        #endregion

        #region Public Methods

        public bool Contains(JobVMBase item)
        {
            return Items.Contains(item);
        }

        public void Remove(JobVMBase item)
        {
            // Removing an item that is not in the list does nothing, and its cache is left alone.
            if (Items.Contains(item))
            {
                item.ClearCache();
                Items.Remove(item);
            }
        }
        
        public void Add(JobVMBase item, int insertIndex = -1)
        {
            // A job that is not Preparing gets a snapshot of its values, so the edit can be
            // cancelled later; a Preparing job gets any old cache cleared instead.
            if (item.State != CommonContracts.RecodeJobState.Preparing)
            {
                item.SaveToCache();
            }
            else
            {
                item.ClearCache();
            }

            // -1 means append; any other value goes to Insert and must lie within 0..Count.
            if (insertIndex == -1)
            {
                Items.Add(item);
            }
            else
            {
                Items.Insert(insertIndex, item);
            }
        }

        public void Clear()
        {
            // Caches are cleared before the list is emptied so no job removed here keeps stale
            // edit values.
            foreach (var job in Items)
            {
                job.ClearCache();
            }
            Items.Clear();
        }

        /// <summary>
        /// Restores the cached values in all edited jobs.
        /// </summary>
        public void RestoreFromCache(bool reportPropertiesChange)
        {
            // Iterate over a snapshot: restoring a job can remove it from Items, which would
            // invalidate a live enumerator.
            foreach (JobVMBase jobVM in Items.ToArray()) // Make a copy because items might get removed while processing.
            {
                Locator.Instance.SimpleLogger.WriteLine("Cancel editing a job: " + EncodingJobsLog.GetJobBriefInfo(jobVM.Job), true);

                // Jobs still Preparing have no cache (Add clears it for them), so there is nothing
                // to restore.
                if (jobVM.State != CommonContracts.RecodeJobState.Preparing)
                {
                    jobVM.RestoreFromCache(reportPropertiesChange);
                }
            }
        }

        #endregion
    }
}
