using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SelleVan.Common
{
    /// <summary>
    /// A command made of the commands registered on it, each under its owner's key. It can execute
    /// when at least one is registered and all of them can; executing runs every one of them.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<KeyValuePair<int, ICommand>> _commands = new List<KeyValuePair<int, ICommand>>();

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Registers the command under the key, in place of any command the key already has.
        /// </summary>
        public void RegisterCommand(int key, ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            lock (_commands)
            {
                RemoveKey(key);
                _commands.Add(new KeyValuePair<int, ICommand>(key, command));
            }
            command.CanExecuteChanged += OnRegisteredCommandCanExecuteChanged;
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Drops every registered command and registers this one alone.
        /// </summary>
        public void RegisterOnlyCommand(int key, ICommand command)
        {
            UnregisterAllCommand();
            RegisterCommand(key, command);
        }

        public void UnregisterCommand(int key)
        {
            lock (_commands)
            {
                RemoveKey(key);
            }
            RaiseCanExecuteChanged();
        }

        public void UnregisterAllCommand()
        {
            lock (_commands)
            {
                foreach (KeyValuePair<int, ICommand> pair in _commands)
                {
                    pair.Value.CanExecuteChanged -= OnRegisteredCommandCanExecuteChanged;
                }
                _commands.Clear();
            }
            RaiseCanExecuteChanged();
        }

        public bool CanExecute(object parameter)
        {
            ICommand[] commands = Snapshot();
            if (commands.Length == 0)
            {
                return false;
            }
            foreach (ICommand command in commands)
            {
                if (!command.CanExecute(parameter))
                {
                    return false;
                }
            }
            return true;
        }

        public void Execute(object parameter)
        {
            foreach (ICommand command in Snapshot())
            {
                command.Execute(parameter);
            }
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

        private void OnRegisteredCommandCanExecuteChanged(object sender, EventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        private void RemoveKey(int key)
        {
            for (int i = _commands.Count - 1; i >= 0; i--)
            {
                if (_commands[i].Key == key)
                {
                    _commands[i].Value.CanExecuteChanged -= OnRegisteredCommandCanExecuteChanged;
                    _commands.RemoveAt(i);
                }
            }
        }

        private ICommand[] Snapshot()
        {
            lock (_commands)
            {
                ICommand[] commands = new ICommand[_commands.Count];
                for (int i = 0; i < _commands.Count; i++)
                {
                    commands[i] = _commands[i].Value;
                }
                return commands;
            }
        }
    }
}
