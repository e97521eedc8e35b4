/*
 * Wraps a Windows taskbar thumbnail toolbar button so that it follows an ICommand: the button's
 * Enabled flag mirrors CanExecute for a fixed parameter, and a click runs Execute. Assigning
 * Command unhooks the CanExecuteChanged handler from the old command, hooks it on the new one and
 * reads CanExecute right away. DetachCommand and AttachCommand are public so an owner can pause
 * and resume that tracking. Each AttachCommand adds one more subscription, so callers detach
 * before attaching again. Dispose unhooks both handlers and disposes the wrapped button.
 */
using System;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Taskbar;
using System.Drawing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Represent a toolbar Taskbar button bound to a command
    /// </summary>
    public sealed class CommandToolBarButton : IDisposable
    {
        private ThumbnailToolBarButton _button;
        private ICommand _command;
        private object _parameter;
        private bool _disposed;

        /// <summary>
        /// Creates a toolbar Taskbar button
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="tooltip"></param>
        /// <param name="command"></param>
        /// <param name="commandParameter"></param>
        public CommandToolBarButton(Icon icon, string tooltip, ICommand command, object commandParameter)
        {
            _button = new ThumbnailToolBarButton(icon, tooltip);
            _button.Visible = true;
            // The parameter is stored before Command is assigned because the setter's
            // AttachCommand evaluates CanExecute with it.
            _parameter = commandParameter;
            Command = command;
            _button.Click += _button_Click;
        }

        /// <summary>
        /// The destructor
        /// </summary>
        ~CommandToolBarButton()
        {
            Dispose(false);
        }

        /// <summary>
        /// The bounded command
        /// </summary>
        public ICommand Command
        {
            get { return _command; }
            set
            {
                // This is a reference comparison, so assigning the same command again neither
                // detaches nor re-reads CanExecute. Assigning null detaches the old command, and
                // the button keeps its last Enabled value.
                if (_command != value)
                {
                    DetachCommand();
                    _command = value;
                    AttachCommand();
                }
            }
        }

        /// <summary>
        /// The button
        /// </summary>
        public ThumbnailToolBarButton Button
        {
            get { return _button; }
        }

        /// <summary>
        /// The button tool tip
        /// </summary>
        public string ToolTip
        {
            get { return _button.Tooltip; }
            set
            {
                if (!string.Equals(_button.Tooltip, value))
                {
                    _button.Tooltip = value;
                }
            }
        }

        /// <summary>
        /// The icon
        /// </summary>
        public Icon Icon
        {
            get { return _button.Icon; }
            set
            {
                if (_button.Icon != value)
                {
                    _button.Icon = value;
                }
            }
        }

        /// <summary>
        /// Attaches the bounded command
        /// </summary>
        public void AttachCommand()
        {
            // With no command, Enabled is left unchanged.
            if (Command == null) { return; }
            _button.Enabled = Command.CanExecute(_parameter);
            Command.CanExecuteChanged += command_CanExecuteChanged;
        }

        /// <summary>
        /// Detaches the command from the button
        /// </summary>
        public void DetachCommand()
        {
            if (Command == null) { return; }
            Command.CanExecuteChanged -= command_CanExecuteChanged;
        }

        private void command_CanExecuteChanged(object sender, EventArgs e)
        {
            if (_command == null) { return; }
            // Exceptions from CanExecute are swallowed here and leave Enabled at its last value,
            // whereas AttachCommand lets them propagate.
            try
            {
                _button.Enabled = _command.CanExecute(_parameter);
            }
            catch { }
        }

        private void _button_Click(object sender, ThumbnailButtonClickedEventArgs e)
        {
            // CanExecute is checked again at click time, so a click that arrives before a
            // CanExecuteChanged notification has been handled does not run a command that cannot
            // execute.
            if (_command != null && _command.CanExecute(_parameter))
            {
                _command.Execute(_parameter);
            }
        }

        /// <summary>
        /// Dispose the ressources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // A second Dispose call does nothing.
            if (_disposed) { return; }
            // Event handlers are unhooked only on the explicit Dispose path. The finalizer path
            // goes straight to disposing the wrapped button.
            if (disposing)
            {
                DetachCommand();
                _button.Click -= _button_Click;
            }
            _button.Dispose();
            _disposed = true;
        }
    }
}
