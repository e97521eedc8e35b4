/*
 * Event argument types for transfer start, finish, abort and failure, which carry no data, plus
 * one type that reports a media item with a byte count.
 */
using System;
using MITETOR.WebCommunity.Core.Interfaces;

namespace MITETOR.WebCommunity.Core.Model
{
    public class TransferStartedEventArgs : EventArgs
    {
    }

    public class TransferFinishedEventArgs : EventArgs
    {
    }

    public class TransferAbortedEventArgs : EventArgs
    {
    }

    public class TransferFailedEventArgs : EventArgs
    {
    }

    public class TransferEventArgs : EventArgs
    {
        public TransferEventArgs(IMediaItem mediaItem , long bytesRead)
        {
            MediaItem = mediaItem;
            BytesRead = bytesRead;
        }

        /// <summary>
        /// The setters are protected, so only subclasses can change these values after
        /// construction.
        /// </summary>
        public long BytesRead { get; protected set; }
        public IMediaItem MediaItem { get; protected set; }
    }
}
