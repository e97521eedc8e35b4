using System.Collections.ObjectModel;
using Ellemex.Recode.Dialogs;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// The choices a task list dialog offers, in display order.
    /// </summary>
    public class TaskListVM
    {
        public TaskListVM()
        {
            Tasks = new ObservableCollection<TaskItem>();
        }

        public ObservableCollection<TaskItem> Tasks { get; private set; }
    }
}
