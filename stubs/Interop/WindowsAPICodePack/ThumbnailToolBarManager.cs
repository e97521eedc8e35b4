// Stand-in for the Windows API Code Pack thumbnail toolbar manager: with no taskbar here (TaskbarManager.IsPlatformSupported is false) no caller adds buttons.
using System;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class ThumbnailToolBarManager
    {
        public void AddButtons(IntPtr windowHandle, params ThumbnailToolBarButton[] buttons)
        {
        }
    }
}
