/*
 * Builds the home view group for copying video discs: a localized title and two tasks whose
 * commands call ImportHelper.ImportDisc, one with the DVD and one with the BD_AVCHD source type.
 */
using System.Collections.Generic;
using Ellemex.Recode.Base;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Contracts;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Helper.TaskGroupsForQuickAccess
{
    /// <summary>
    /// Home group for copying video discs: a DVD, or a Blu-ray/AVCHD disc.
    /// </summary>
    public class RecodeVideoDiscsTaskGroup : IHomeViewGroup
    {
        public RecodeVideoDiscsTaskGroup()
        {
            Title = StringLoader.Load("idsRecodeVideoDiscsGroup");
            // Both commands ignore their parameter and, built without a predicate, always report
            // CanExecute true; the texts are loaded once, when the group is made.
            Tasks = new List<HomeTask>
            {
                new HomeTask(StringLoader.Load("idsImportDVD"), StringLoader.Load("idsImportDVDTooltip"),
                    new RelayCommand(param => ImportHelper.ImportDisc(MediaSourceType.DVD))),
                new HomeTask(StringLoader.Load("idsImportBD"), StringLoader.Load("idsImportBDTooltip"),
                    new RelayCommand(param => ImportHelper.ImportDisc(MediaSourceType.BD_AVCHD))),
            };
        }

        public string Title { get; private set; }
        public IList<HomeTask> Tasks { get; private set; }
    }
}
