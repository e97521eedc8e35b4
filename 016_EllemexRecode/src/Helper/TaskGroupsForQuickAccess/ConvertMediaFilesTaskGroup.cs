/*
 * Builds the home view group for converting media files: a localized title and two tasks whose
 * commands call ImportHelper.ImportVideo or ImportHelper.ImportAudio with the Replace adding
 * strategy.
 */
using System.Collections.Generic;
using Ellemex.Recode.Base;
using Ellemex.Recode.Contracts;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Helper.TaskGroupsForQuickAccess
{
    /// <summary>
    /// Home group for converting video and audio files.
    /// </summary>
    public class ConvertMediaFilesTaskGroup : IHomeViewGroup
    {
        public ConvertMediaFilesTaskGroup()
        {
            Title = StringLoader.Load("idsConvertMediaFilesGroup");
            // Both commands ignore their parameter and, built without a predicate, report
            // CanExecute true at all times; the texts are looked up once, when the group is made.
            Tasks = new List<HomeTask>
            {
                new HomeTask(StringLoader.Load("idsImportVideo"), StringLoader.Load("idsImportVideoTooltip"),
                    new RelayCommand(param => ImportHelper.ImportVideo(AddingStrategy.Replace))),
                new HomeTask(StringLoader.Load("idsImportAudio"), StringLoader.Load("idsImportAudioTooltip"),
                    new RelayCommand(param => ImportHelper.ImportAudio(AddingStrategy.Replace))),
            };
        }

        public string Title { get; private set; }
        public IList<HomeTask> Tasks { get; private set; }
    }
}
