using System;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// A message channel to another process over a named pipe: each message is a command and its
    /// data; the end of the connection comes as a null command with null data.
    /// </summary>
    public abstract class PipeWorker : IDisposable
    {
        private readonly Action<string, string> _messageHandler;

        protected PipeWorker(string pipeName, TimeSpan timeout, Action<string, string> messageHandler)
        {
            PipeName = pipeName;
            Timeout = timeout;
            _messageHandler = messageHandler;
        }

        public string PipeName { get; private set; }

        public TimeSpan Timeout { get; private set; }

        public abstract void Connect();

        public abstract void Dispose();

        protected void OnMessage(string command, string data)
        {
            if (_messageHandler != null)
            {
                _messageHandler(command, data);
            }
        }
    }
}
