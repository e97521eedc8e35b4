// Stand-in for the Windows API Code Pack thumbnail button click data: the button that was clicked.
using System;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class ThumbnailButtonClickedEventArgs : EventArgs
    {
        public ThumbnailButtonClickedEventArgs(ThumbnailToolBarButton button)
        {
            ThumbnailButton = button;
        }

        public ThumbnailToolBarButton ThumbnailButton { get; private set; }
    }
}
