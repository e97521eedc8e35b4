// Stand-in for the Windows API Code Pack thumbnail toolbar button: keeps its icon, tooltip and state; with no taskbar here nobody clicks it.
using System;
using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class ThumbnailToolBarButton : IDisposable
    {
        public ThumbnailToolBarButton(Icon icon, string tooltip)
        {
            Icon = icon;
            Tooltip = tooltip;
            Enabled = true;
        }

        public event EventHandler<ThumbnailButtonClickedEventArgs> Click;

        public Icon Icon { get; set; }

        public string Tooltip { get; set; }

        public bool Visible { get; set; }

        public bool Enabled { get; set; }

        public void Dispose()
        {
            Click = null;
        }
    }
}
