using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// Owns a shell item ID list (PIDL): the shell's address of a file, folder or virtual place. An
    /// empty list (no pointer) stands for the desktop. Free releases the memory; the owner calls it.
    /// </summary>
    public class ItemIdentifierCollection
    {
        private IntPtr _ptr;

        public ItemIdentifierCollection()
            : this(IntPtr.Zero)
        {
        }

        /// <summary>
        /// Takes ownership of pidl, which the shell allocated with the COM task allocator.
        /// </summary>
        public ItemIdentifierCollection(IntPtr pidl)
        {
            _ptr = pidl;
        }

        public IntPtr Ptr
        {
            get { return _ptr; }
        }

        /// <summary>
        /// The file system path of the item, or null when it has none (a virtual place such as
        /// "My computer").
        /// </summary>
        public string Path
        {
            get
            {
                if (_ptr == IntPtr.Zero)
                    return null;

                StringBuilder buf = new StringBuilder(NativeMethods.MAX_PATH);
                if (NativeMethods.SHGetPathFromIDList(_ptr, buf))
                    return buf.ToString();
                return null;
            }
        }

        /// <summary>
        /// Frees the list; a second call does nothing.
        /// </summary>
        public void Free()
        {
            if (_ptr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(_ptr);
                _ptr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// True when both lists name the same shell item.
        /// </summary>
        public bool Equals(ItemIdentifierCollection other)
        {
            if (other == null)
                return false;
            if (IsEmpty(_ptr) || IsEmpty(other._ptr))
                return IsEmpty(_ptr) && IsEmpty(other._ptr);
            return NativeMethods.ILIsEqual(_ptr, other._ptr);
        }

        /// <summary>
        /// A new list, owned by the caller, that appends the relative list pidl2 to pidl1.
        /// </summary>
        public static IntPtr ILCombine(IntPtr pidl1, IntPtr pidl2)
        {
            return NativeMethods.ILCombine(pidl1, pidl2);
        }

        /// <summary>
        /// True for no pointer or a list that ends at once (its first item size is zero).
        /// </summary>
        public static bool IsEmpty(IntPtr pidl)
        {
            return pidl == IntPtr.Zero || Marshal.ReadInt16(pidl) == 0;
        }
    }
}
