// Stand-in for the Windows API Code Pack taskbar manager: the taskbar's thumbnail toolbars are not available here (IsPlatformSupported is false).
namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class TaskbarManager
    {
        private static readonly TaskbarManager _instance = new TaskbarManager();
        private readonly ThumbnailToolBarManager _thumbnailToolBars = new ThumbnailToolBarManager();

        /// <summary>Whether the Windows taskbar features can be used; they cannot here.</summary>
        public static bool IsPlatformSupported
        {
            get { return false; }
        }

        public static TaskbarManager Instance
        {
            get { return _instance; }
        }

        public ThumbnailToolBarManager ThumbnailToolBars
        {
            get { return _thumbnailToolBars; }
        }
    }
}
