using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Simple message channel between the processes that use the framework: a broadcast drops an
    /// empty file named after the message into the channel's folder under the temporary folder, and
    /// every open SimpleIpc of the channel, in any process, the sender included, watches that folder
    /// and raises MessageReceived on a thread of the watcher's, never the sender's: a handler may wait
    /// for what the sender still holds.
    /// </summary>
    [Export(typeof(ISimpleIpc))]
    public class SimpleIpc : ISimpleIpc
    {
        /// <summary>
        /// The channel the SMM components talk on.
        /// </summary>
        public const string DefaultChannelName = "Ellemex.Framework.Smm";

        /// <summary>
        /// A message file older than this has been delivered; a broadcast deletes such files, at most
        /// once in this time.
        /// </summary>
        private static readonly TimeSpan delivered = TimeSpan.FromMinutes(1);
        private static int lastSenderId;

        private readonly string channelName;
        private readonly Guid channelId;
        private readonly int senderId;
        private readonly string folder;
        private readonly FileSystemWatcher watcher;
        private DateTime lastCleanup;
        private bool isDisposed;

        public event IpcMessageReceivedEventHandler MessageReceived;

        public SimpleIpc() : this(DefaultChannelName)
        {
        }

        public SimpleIpc(string channelName)
        {
            if (String.IsNullOrEmpty(channelName))
            {
                throw new ArgumentException("The channel name is empty.", "channelName");
            }

            this.channelName = channelName;
            using (MD5 md5 = MD5.Create())
            {
                channelId = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(channelName)));
            }
            senderId = Interlocked.Increment(ref lastSenderId);

            folder = Path.Combine(Path.GetTempPath(), "Ellemex.SimpleIpc", channelId.ToString("N"));
            Directory.CreateDirectory(folder);
            watcher = new FileSystemWatcher(folder, "*.msg");
            watcher.Created += OnMessageFile;
            watcher.EnableRaisingEvents = true;
        }

        public int SenderId
        {
            get { return senderId; }
        }

        public string ChannelName
        {
            get { return channelName; }
        }

        /// <exception cref="ObjectDisposedException">The channel is closed.</exception>
        public void Broadcast(SimpleIpcMessage message)
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException("SimpleIpc");
            }

            if (DateTime.UtcNow - lastCleanup > delivered)
            {
                lastCleanup = DateTime.UtcNow;
                foreach (string old in Directory.GetFiles(folder, "*.msg"))
                {
                    try
                    {
                        if (File.GetLastWriteTimeUtc(old) < lastCleanup - delivered) File.Delete(old);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
            string name = senderId + "." + (int)message + "." + Guid.NewGuid().ToString("N") + ".msg";
            File.Create(Path.Combine(folder, name)).Dispose();
        }

        /// <summary>
        /// A message file appeared: its name is sender.message.unique.msg.
        /// </summary>
        private void OnMessageFile(object sender, FileSystemEventArgs e)
        {
            string[] parts = e.Name.Split('.');
            int sentBy, message;
            if (parts.Length != 4 || !int.TryParse(parts[0], out sentBy) || !int.TryParse(parts[1], out message)) return;

            IpcMessageReceivedEventHandler handler = MessageReceived;
            if (handler != null)
            {
                handler(this, new SimpleIpcEventArgs(sentBy, (SimpleIpcMessage)message, channelId));
            }
        }

        public void Dispose()
        {
            if (!isDisposed)
            {
                isDisposed = true;
                watcher.Dispose();
            }
        }

        [Serializable]
        private class SimpleIpcEventArgs : ISimpleIpcEventArgs
        {
            public SimpleIpcEventArgs(int senderId, SimpleIpcMessage message, Guid channelId)
            {
                SenderId = senderId;
                Message = message;
                ChannelId = channelId;
            }

            public int SenderId { get; private set; }

            public SimpleIpcMessage Message { get; private set; }

            public Guid ChannelId { get; private set; }
        }
    }
}
