using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    /// <summary>
    /// The native core's std::wstring as the C++ runtime lays it out: a 16-byte buffer that holds
    /// the characters themselves while the capacity is below 8, else the pointer to the heap
    /// buffer; then the length and the capacity, both in characters. The text is null-terminated.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [NativeCppClass]
    public unsafe struct StdString
    {
        /// <summary>
        /// The characters of a short string, or the heap pointer of a long one.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 16)]
        private struct Buffer
        {
            [FieldOffset(0)]
            public char* Pointer;
        }

        /// <summary>
        /// Characters that fit in the buffer itself, the terminating zero included.
        /// </summary>
        public const int InlineLength = 8;

        private Buffer _buffer;
        private IntPtr _size;
        private IntPtr _capacity;

        /// <summary>
        /// The heap buffer; meaningful only while Capacity is InlineLength or more.
        /// </summary>
        public char* Data
        {
            get { return _buffer.Pointer; }
            set { _buffer.Pointer = value; }
        }

        public long Size
        {
            get { return _size.ToInt64(); }
            set { _size = new IntPtr(value); }
        }

        public long Capacity
        {
            get { return _capacity.ToInt64(); }
            set { _capacity = new IntPtr(value); }
        }
    }
}
