/*
 * Executes a command only if it can run now: a RoutedCommand is checked and run against the given
 * target element, any other command with the parameter alone, and null does nothing.
 */
using System.Windows.Input;

namespace SelleVan.Common
{
    public class ValueEditorUtils
    {
        public static void ExecuteCommand(ICommand command, System.Windows.IInputElement element, object parameter)
        {
            System.Windows.Input.RoutedCommand routedCommand = command as RoutedCommand;
            if (routedCommand != null)
            {
                if (routedCommand.CanExecute(parameter, element))
                    routedCommand.Execute(parameter, element);
            }
            else
            {
                if (command != null && command.CanExecute(parameter))
                    command.Execute(parameter);
            }
        }
    }
}
