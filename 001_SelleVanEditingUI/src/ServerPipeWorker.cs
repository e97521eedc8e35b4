/*
 * Runs the receiving end of a named pipe. Connect opens a single-instance inbound pipe and starts
 * a background thread. The thread waits up to Timeout for a client, then reads lines and splits
 * each at its first tab into a command and data. Each pair goes to OnMessage, on the UI thread
 * when an application is running. A final (null, null) marks the end: a timeout, the client
 * closing, or an IOException. An ObjectDisposedException ends the thread without that final
 * message.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The server end of a PipeWorker: waits for the other process to connect, then reads one
    /// message a line ("command" TAB "data") and hands each to the handler on the UI thread.
    /// </summary>
    public class ServerPipeWorker : PipeWorker
    {
        private NamedPipeServerStream _pipe;
        private Thread _reader;

        public ServerPipeWorker(string pipeName, TimeSpan timeout, Action<string, string> messageHandler)
            : base(pipeName, timeout, messageHandler)
        {
        }

        public override void Connect()
        {
            // Asynchronous mode lets the connection wait below be bounded by Timeout instead of
            // blocking.
            _pipe = new NamedPipeServerStream(PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            // As a background thread, a reader still waiting does not keep the process alive at
            // exit.
            _reader = new Thread(ReadMessages) { IsBackground = true };
            _reader.Start();
        }

        public override void Dispose()
        {
            if (_pipe != null)
            {
                _pipe.Dispose();
                _pipe = null;
            }
        }

        private void ReadMessages()
        {
            // The thread works on its own reference because Dispose nulls _pipe from another
            // thread.
            NamedPipeServerStream pipe = _pipe;
            try
            {
                IAsyncResult wait = pipe.BeginWaitForConnection(null, null);
                if (!wait.AsyncWaitHandle.WaitOne(Timeout))
                {
                    // On timeout the end is reported at once and the reader thread exits.
                    Post(null, null);
                    return;
                }
                pipe.EndWaitForConnection(wait);
                using (StreamReader reader = new StreamReader(pipe))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int tab = line.IndexOf('\t');
                        // Only the first tab splits, so "open\tclip\tone" gives command "open" and
                        // data "clip\tone"; "close" gives command "close" and empty data.
                        Post(tab < 0 ? line : line.Substring(0, tab), tab < 0 ? string.Empty : line.Substring(tab + 1));
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            Post(null, null);
        }

        private void Post(string command, string data)
        {
            if (Application.Current != null)
            {
                // BeginInvoke queues the message without waiting, so a busy UI does not stall
                // reading.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => OnMessage(command, data)));
            }
            else
            {
                // With no application, the handler runs on the reader thread itself.
                OnMessage(command, data);
            }
        }
    }
}
