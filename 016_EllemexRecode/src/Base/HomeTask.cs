using System.Windows.Input;

namespace Ellemex.Recode.Base
{
    /// <summary>
    /// A task the home screen offers: its text and the command that starts it.
    /// </summary>
    public class HomeTask
    {
        public HomeTask(string title, string description, ICommand command)
        {
            Title = title;
            Description = description;
            Command = command;
        }

        public string Title { get; private set; }
        public string Description { get; private set; }
        public ICommand Command { get; private set; }
    }
}
