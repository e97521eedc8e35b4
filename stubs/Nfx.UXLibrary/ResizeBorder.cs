// Stand-in for the Nfx UX library's resize border: the frame drawn around a borderless window; the window's own hit test does the resizing.
using System.Windows.Controls;

namespace Ellemex.Framework.UXLibrary.Controls
{
    public class ResizeBorder : Control
    {
    }
}
