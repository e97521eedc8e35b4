// Stand-in for the Windows API Code Pack thumbnail button click data: the type the click handlers take; with no taskbar here no click is raised.
using System;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class ThumbnailButtonClickedEventArgs : EventArgs
    {
    }
}
