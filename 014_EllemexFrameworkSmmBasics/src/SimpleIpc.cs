using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Simple message channel: a broadcast reaches every open SimpleIpc of the same channel in this
    /// process, the sender included, synchronously on the sender's thread.
    /// </summary>
    [Export(typeof(ISimpleIpc))]
    public class SimpleIpc : ISimpleIpc
    {
        /// <summary>
        /// The channel the SMM components talk on.
        /// </summary>
        public const string DefaultChannelName = "Ellemex.Framework.Smm";

        private static readonly List<SimpleIpc> openChannels = new List<SimpleIpc>();
        private static int lastSenderId;

        private readonly string channelName;
        private readonly Guid channelId;
        private readonly int senderId;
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

            lock (openChannels)
            {
                openChannels.Add(this);
            }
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

            SimpleIpc[] receivers;
            lock (openChannels)
            {
                receivers = openChannels.FindAll(c => c.channelName == channelName).ToArray();
            }

            var args = new SimpleIpcEventArgs(senderId, message, channelId);
            foreach (SimpleIpc receiver in receivers)
            {
                IpcMessageReceivedEventHandler handler = receiver.MessageReceived;
                if (handler != null)
                {
                    handler(receiver, args);
                }
            }
        }

        public void Dispose()
        {
            if (!isDisposed)
            {
                isDisposed = true;
                lock (openChannels)
                {
                    openChannels.Remove(this);
                }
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
