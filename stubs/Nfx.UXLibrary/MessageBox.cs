// Stand-in for the Nfx UX library's message box: shows the message in a plain WPF message box.
namespace Ellemex.Framework.UXLibrary
{
    public static class MessageBox
    {
        public static void Show(string message, string caption)
        {
            System.Windows.MessageBox.Show(message, caption);
        }
    }
}
