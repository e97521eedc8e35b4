// Stand-in for the editing engine's TimelinePreview: plays the timeline into a window. The native renderer is not installed: nothing is loaded.

using System;

namespace SelleVan.Editing
{
    public class TimelinePreview
    {
        public bool IsTimelineLoaded
        {
            get { return false; }
        }

        public void UpdateHWndPosition(int x, int y, int width, int height)
        {
        }

        public void RepaintVideo(IntPtr hwnd, IntPtr hdc)
        {
        }

        public void DisplayModeChanged()
        {
        }
    }
}
