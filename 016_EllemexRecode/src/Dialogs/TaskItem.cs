using System.Windows.Media.Imaging;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// One choice of a task list dialog.
    /// </summary>
    public class TaskItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public BitmapSource Icon { get; set; }
        public object Value { get; set; }
    }
}
