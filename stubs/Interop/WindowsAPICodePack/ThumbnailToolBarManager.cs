// Stand-in for the Windows API Code Pack thumbnail toolbar manager: keeps the buttons added per window; no taskbar shows them here.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class ThumbnailToolBarManager
    {
        private readonly Dictionary<IntPtr, List<ThumbnailToolBarButton>> _buttons = new Dictionary<IntPtr, List<ThumbnailToolBarButton>>();

        public void AddButtons(IntPtr windowHandle, params ThumbnailToolBarButton[] buttons)
        {
            List<ThumbnailToolBarButton> list;
            if (!_buttons.TryGetValue(windowHandle, out list))
            {
                list = new List<ThumbnailToolBarButton>();
                _buttons[windowHandle] = list;
            }
            list.AddRange(buttons);
        }
    }
}
