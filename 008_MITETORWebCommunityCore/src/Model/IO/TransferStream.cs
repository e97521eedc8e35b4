/*
 * Wraps an inner stream and serves it read-only through both the .NET Stream members and the COM
 * IStream members, which forward to them. A read consults CanDoTransfer, raises OnTransferStarted
 * once, reads from the inner stream and then raises OnTransferProgress with the byte count. Seek,
 * Length and Stat pass through to the inner stream. Write, resize, lock, clone and CopyTo throw
 * NotSupportedException. After Dispose, every member that reaches the inner stream throws
 * ObjectDisposedException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using MITETOR.WebCommunity.Core.Interfaces;

namespace MITETOR.WebCommunity.Core.Model.IO
{
    /// <summary>
    /// Read-only stream of one media item for the web plug-in, as a .NET Stream and as a COM
    /// IStream. Every read reports its bytes; once CanDoTransfer answers false, reads fail, which
    /// ends the upload.
    /// </summary>
    public class TransferStream : Stream, ITransferStream, IStream
    {
        /// <summary>
        /// HRESULT E_ABORT, so the COM caller sees a stopped transfer as an abort.
        /// </summary>
        private const int E_ABORT = unchecked((int)0x80004004);
        /// <summary>
        /// STGTY_STREAM, the value Stat places in STATSTG.type.
        /// </summary>
        private const int STGTY_STREAM = 2;

        private Stream _stream;
        /// <summary>
        /// Set by the first Read that passes the CanDoTransfer check, so OnTransferStarted fires at
        /// most once per instance.
        /// </summary>
        private bool _transferStarted;

        public TransferStream(IMediaItem mediaItem, Stream stream)
        {
            // A null inner stream would make the wrapper look disposed from the start. mediaItem
            // is not checked and may be null.
            if (stream == null) throw new ArgumentNullException("stream");
            MediaItem = mediaItem;
            _stream = stream;
        }

        #region ITransferStream

        public string StreamName { get; set; }
        public IMediaItem MediaItem { get; private set; }
        public Func<object, bool> CanDoTransfer { get; set; }
        public event Action OnTransferStarted;
        public event EventHandler<TransferEventArgs> OnTransferProgress;

        #endregion

        #region Stream

        /// <summary>
        /// True until Dispose clears the inner stream. CanSeek additionally follows the inner
        /// stream.
        /// </summary>
        public override bool CanRead { get { return _stream != null; } }
        public override bool CanSeek { get { return _stream != null && _stream.CanSeek; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { return Inner.Length; } }

        public override long Position
        {
            get { return Inner.Position; }
            set { Inner.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // The check comes before the started event and before reading, so a refused transfer
            // reads no bytes and raises no event.
            if (CanDoTransfer != null && !CanDoTransfer(this))
                throw new COMException("The transfer was stopped.", E_ABORT);

            if (!_transferStarted)
            {
                _transferStarted = true;
                // Handlers are copied to a local so that one removed in between is not invoked as
                // null.
                Action started = OnTransferStarted;
                if (started != null) started();
            }

            int bytesRead = Inner.Read(buffer, offset, count);

            EventHandler<TransferEventArgs> progress = OnTransferProgress;
            // A zero-byte read at end of stream raises no event. For example, reads of 4096, 4096,
            // 1000 and then 0 bytes give three events totalling 9192 bytes.
            if (progress != null && bytesRead > 0) progress(this, new TransferEventArgs(MediaItem, bytesRead));

            return bytesRead;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return Inner.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// _stream is cleared even when disposing is false, so any later access through Inner
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _stream != null)
            {
                _stream.Dispose();
            }
            _stream = null;
            base.Dispose(disposing);
        }

        #endregion

        #region IStream

        void IStream.Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            // Reads into the start of pv. The count is written to pcbRead only when the caller
            // passed a pointer.
            int bytesRead = Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, bytesRead);
        }

        void IStream.Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            throw new NotSupportedException();
        }

        void IStream.Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // The COM origin is cast straight to SeekOrigin, whose values 0, 1 and 2 match
            // STREAM_SEEK_SET, CUR and END.
            long position = Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero) Marshal.WriteInt64(plibNewPosition, position);
        }

        void IStream.SetSize(long libNewSize)
        {
            throw new NotSupportedException();
        }

        void IStream.CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Commit and Revert do nothing because the stream is never written.
        /// </summary>
        void IStream.Commit(int grfCommitFlags)
        {
        }

        void IStream.Revert()
        {
        }

        void IStream.LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException();
        }

        void IStream.UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException();
        }

        void IStream.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            // Only type, size and name are filled in, and grfStatFlag is not consulted.
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG();
            pstatstg.type = STGTY_STREAM;
            pstatstg.cbSize = Length;
            pstatstg.pwcsName = StreamName;
        }

        void IStream.Clone(out IStream ppstm)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Every pass-through member goes through here, which turns use after Dispose into
        /// ObjectDisposedException.
        /// </summary>
        private Stream Inner
        {
            get
            {
                if (_stream == null) throw new ObjectDisposedException("TransferStream");
                return _stream;
            }
        }
    }
}
