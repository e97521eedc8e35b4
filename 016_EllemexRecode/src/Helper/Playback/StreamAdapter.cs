using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Hands a .NET stream to COM as an IStream (read and seek; the player only reads).
    /// </summary>
    public class StreamAdapter : IStream, IDisposable
    {
        private readonly Stream _stream;
        private readonly bool _ownsStream;
        private readonly string _name;

        public StreamAdapter(Stream stream, string name)
            : this(stream, true)
        {
            _name = name;
        }

        public StreamAdapter(Stream stream, bool ownsStream)
        {
            _stream = stream;
            _ownsStream = ownsStream;
            _name = string.Empty;
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = _stream.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, read);
            }
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            _stream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long position = _stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, position);
            }
        }

        public void SetSize(long libNewSize)
        {
            _stream.SetLength(libNewSize);
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            byte[] buffer = new byte[81920];
            long copied = 0;
            while (copied < cb)
            {
                int read = _stream.Read(buffer, 0, (int)Math.Min(buffer.Length, cb - copied));
                if (read == 0)
                {
                    break;
                }
                pstm.Write(buffer, read, IntPtr.Zero);
                copied += read;
            }
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt64(pcbRead, copied);
            }
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt64(pcbWritten, copied);
            }
        }

        public void Commit(int grfCommitFlags)
        {
            _stream.Flush();
        }

        public void Revert()
        {
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
        }

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG { cbSize = _stream.Length, pwcsName = _name, type = 2 };
        }

        public void Clone(out IStream ppstm)
        {
            ppstm = null;
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            if (_ownsStream)
            {
                _stream.Dispose();
            }
        }
    }
}
