/*
 * Abstraction over the window members a director uses. Its Owner is itself an IWindow, not a WPF
 * Window.
 */
namespace MITETOR.Utils.Client.Interface
{
    using System.Windows;
    using System.Windows.Input;

    public interface IWindow
    {
        bool IsOpen { get; }
        
        object DataContext { get; set; }

        bool? ShowDialog();
        void Show();
        void Close();
        void Hide();
        bool Activate();

        Cursor Cursor { get; set; }

        IWindow Owner { get; set; }
    }
}
