// Stand-in for the Nfx UX library's ToolWindow: a plain WPF Window that the suite's dialogs derive from.
using System.Windows;

namespace Ellemex.Framework.UXLibrary.Controls
{
    public class ToolWindow : Window
    {
        /// <summary>The standard buttons the window shows; kept as set.</summary>
        public Ellemex.Framework.UXLibrary.Dialogs.PredefinedButtonId[] PredefinedButtons { get; set; }

        /// <summary>Whether the window shows its resize border; kept as set.</summary>
        public bool HasResizeBorder { get; set; }
    }
}
