// Stand-in for the Nfx UX library's window header: the caption strip of a borderless window, which shows whether the window is maximized.
using System.Windows;
using System.Windows.Controls;

namespace Ellemex.Framework.UXLibrary.Controls
{
    public class WindowHeader : Control
    {
        public static readonly DependencyProperty IsMaximizedProperty = DependencyProperty.Register(
            "IsMaximized", typeof(bool), typeof(WindowHeader), new PropertyMetadata(false));

        /// <summary>Whether the window the header belongs to is maximized.</summary>
        public bool IsMaximized
        {
            get { return (bool)GetValue(IsMaximizedProperty); }
            set { SetValue(IsMaximizedProperty, value); }
        }
    }
}
