/*
 * An ICommand that forwards CanExecute and Execute to delegates given at construction. It has
 * typed overloads for code and explicit object-typed implementations for WPF bindings. The object
 * versions convert their parameter through ToT first. CanExecuteChanged is raised only when
 * RaiseCanExecuteChanged is called.
 */
using System;
using System.Windows.Input;

namespace SelleVan.Common
{
    /// <summary>
    /// A command that calls the given delegates; without a canExecute delegate it can always execute.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            if (executeMethod == null)
            {
                // Rejecting a null execute delegate here means Execute never has to check it.
                throw new ArgumentNullException("executeMethod");
            }
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter)
        {
            // Without a canExecute delegate, the command is always enabled.
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(ToT(parameter));
        }

        void ICommand.Execute(object parameter)
        {
            Execute(ToT(parameter));
        }

        /// <summary>
        /// Tells bound controls to ask CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static T ToT(object parameter)
        {
            // Null becomes default(T), such as 0 for int. Any other value must already be a T, so
            // a string "5" given to DelegateCommand<int> throws InvalidCastException.
            return parameter == null ? default(T) : (T)parameter;
        }
    }
}
