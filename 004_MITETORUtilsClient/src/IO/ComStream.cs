/*
 * Adapts a COM IStream to System.IO.Stream: each Stream member forwards to one IStream call, and
 * the out-parameters of Read and Seek go through task-memory pointers that are read back and freed
 * in finally. The only state is the IStream reference. Every call goes through ComObject, which
 * throws ObjectDisposedException once Dispose has cleared it, and the Can* flags turn false at the
 * same moment. Buffers with a nonzero offset are staged through a temporary array, because the
 * IStream methods take the array from its start.
 */
namespace MITETOR.Utils.Client.IO
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// A .NET Stream over a COM IStream handed in by the host, so COM data can be read with the
    /// framework's stream APIs.
    /// </summary>
    public class ComStream : Stream
    {
        /// <summary>
        /// Origin values for IStream.Seek; Seek maps Begin, Current and any other SeekOrigin to
        /// them in that order.
        /// </summary>
        private const int STGTY_SEEK_SET = 0;
        private const int STGTY_SEEK_CUR = 1;
        private const int STGTY_SEEK_END = 2;
        /// <summary>
        /// Asks Stat to leave out the element name, so no name string comes back.
        /// </summary>
        private const int STATFLAG_NONAME = 1;

        private IStream _comStream;

        public ComStream(IStream comStream)
        {
            if (comStream == null) throw new ArgumentNullException("comStream");
            _comStream = comStream;
        }

        public override bool CanRead
        {
            get { return _comStream != null; }
        }

        public override bool CanSeek
        {
            get { return _comStream != null; }
        }

        public override bool CanWrite
        {
            get { return _comStream != null; }
        }

        public override long Length
        {
            get
            {
                System.Runtime.InteropServices.ComTypes.STATSTG stat;
                // Asked each time, so Length follows SetLength and writes at once.
                ComObject.Stat(out stat, STATFLAG_NONAME);
                return stat.cbSize;
            }
        }

        public override long Position
        {
            // Seeking zero bytes from the current position moves nothing and returns where the
            // stream is.
            get { return Seek(0, SeekOrigin.Current); }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckArguments(buffer, offset, count);
            // With offset 0 the COM stream fills the caller's array directly. Otherwise it reads
            // into a count-sized array that is copied back: offset 10 and count 20 read into a new
            // 20-byte array, and the bytes read are copied to buffer[10] onward.
            byte[] data = offset == 0 ? buffer : new byte[count];
            int bytesRead = 0;
            // Holds the bytes-read out-parameter; it is freed in finally even when Read throws.
            IntPtr bytesReadPtr = Marshal.AllocCoTaskMem(sizeof(int));
            try
            {
                ComObject.Read(data, count, bytesReadPtr);
                bytesRead = Marshal.ReadInt32(bytesReadPtr);
            }
            finally
            {
                Marshal.FreeCoTaskMem(bytesReadPtr);
            }
            if (offset != 0) Array.Copy(data, 0, buffer, offset, bytesRead);
            return bytesRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            CheckArguments(buffer, offset, count);
            byte[] data = buffer;
            if (offset != 0)
            {
                data = new byte[count];
                Array.Copy(buffer, offset, data, 0, count);
            }
            // With a null bytes-written pointer, the count written is not reported back.
            ComObject.Write(data, count, IntPtr.Zero);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            int comOrigin = origin == SeekOrigin.Begin ? STGTY_SEEK_SET : (origin == SeekOrigin.Current ? STGTY_SEEK_CUR : STGTY_SEEK_END);
            long newPosition = 0;
            IntPtr positionPtr = Marshal.AllocCoTaskMem(sizeof(long));
            try
            {
                ComObject.Seek(offset, comOrigin, positionPtr);
                newPosition = Marshal.ReadInt64(positionPtr);
            }
            finally
            {
                Marshal.FreeCoTaskMem(positionPtr);
            }
            return newPosition;
        }

        public override void SetLength(long value)
        {
            ComObject.SetSize(value);
        }

        public override void Flush()
        {
            ComObject.Commit(0);
        }

        protected override void Dispose(bool disposing)
        {
            // The COM stream belongs to the host, so it is only released, never closed here.
            _comStream = null;
            base.Dispose(disposing);
        }

        private IStream ComObject
        {
            get
            {
                // Every COM call passes through here, so after Dispose each one throws
                // ObjectDisposedException instead of using a null reference.
                if (_comStream == null) throw new ObjectDisposedException("ComStream");
                return _comStream;
            }
        }

        private static void CheckArguments(byte[] buffer, int offset, int count)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (offset < 0 || count < 0 || offset + count > buffer.Length) throw new ArgumentOutOfRangeException("count");
        }
    }
}
