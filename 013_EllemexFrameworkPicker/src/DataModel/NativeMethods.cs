/*
 * Declares the Windows shell entry points and flag values that the rest of the picker calls
 * through. Each flag enum keeps the shell's own bit values, so members combine with | exactly as
 * the native headers do. Pointers come back as IntPtr, and the caller owns them: ID lists are
 * freed with the COM task allocator, and icon handles with DestroyIcon.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// The shell32, shlwapi, comctl32 and user32 calls the picker makes to list folders through the
    /// Windows shell and to read their icons.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The HRESULT success value. SHGetSpecialFolderLocation and SHGetDesktopFolder hand out a
        /// valid pointer only when they return it.
        /// </summary>
        public const int S_OK = 0;
        /// <summary>
        /// Sizes the StringBuilder that SHGetPathFromIDList fills and the display-name field of
        /// SHFILEINFO. It is a count of characters and includes the terminating null.
        /// </summary>
        public const int MAX_PATH = 260;

        /// <summary>
        /// Passed by reference to IShellFolder.BindToObject, so it is a field that is not read-only.
        /// </summary>
        public static Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");

        /// <summary>
        /// The shell's CSIDL numbers for SHGetSpecialFolderLocation; renumbering them would open a
        /// different folder.
        /// </summary>
        public enum CSIDL
        {
            DESKTOP = 0x0000,
            PERSONAL = 0x0005,
            MYMUSIC = 0x000d,
            MYVIDEO = 0x000e,
            DRIVES = 0x0011,
            NETWORK = 0x0012,
            NETHOOD = 0x0013,
            APPDATA = 0x001a,
            MYPICTURES = 0x0027,
            ADMINTOOLS = 0x0030
        }

        [Flags]
        public enum SFGAO : uint
        {
            CANMONIKER = 0x00400000,
            FILESYSANCESTOR = 0x10000000,
            FOLDER = 0x20000000,
            FILESYSTEM = 0x40000000
        }

        /// <summary>
        /// Name forms for GetDisplayNameOf. INFOLDER with FORPARSING gives the parsing name
        /// relative to the parent, while NORMAL gives the name shown to the user.
        /// </summary>
        [Flags]
        public enum SHGNO : uint
        {
            NORMAL = 0x0000,
            INFOLDER = 0x0001,
            FORPARSING = 0x8000
        }

        /// <summary>
        /// Selects the children that EnumObjects lists. FOLDERS alone leaves files out, and
        /// INCLUDEHIDDEN adds hidden items.
        /// </summary>
        [Flags]
        public enum SHCONTF : uint
        {
            FOLDERS = 0x0020,
            NONFOLDERS = 0x0040,
            INCLUDEHIDDEN = 0x0080
        }

        /// <summary>
        /// PIDL must be set whenever an ID list is passed, because the first parameter is always a
        /// pointer here. SYSICONINDEX returns the system image list handle and puts the icon's
        /// index in iIcon.
        /// </summary>
        [Flags]
        public enum SHGFI : uint
        {
            SMALLICON = 0x000001,
            OPENICON = 0x000002,
            PIDL = 0x000008,
            DISPLAYNAME = 0x000200,
            SYSICONINDEX = 0x004000
        }

        [Flags]
        public enum FILE_ATTRIBUTE : uint
        {
            NORMAL = 0x00000080
        }

        [Flags]
        public enum ILD : uint
        {
            NORMAL = 0x00000000
        }

        /// <summary>
        /// Only its size is used: the buffer IShellFolder.GetDisplayNameOf writes the name into.
        /// uType, then a union of a pointer, an offset and a 260-byte string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct STRRET
        {
            public uint uType;
            public IntPtr pOleStr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] cStr;
        }

        /// <summary>
        /// Unicode layout to match SHGetFileInfoW; cbFileInfo must be Marshal.SizeOf of this
        /// struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll")]
        public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, CSIDL nFolder, out IntPtr ppidl);

        [DllImport("shell32.dll")]
        public static extern int SHGetDesktopFolder(out IntPtr ppshf);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHGetPathFromIDListW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHGetFileInfoW")]
        public static extern IntPtr SHGetFileInfo(IntPtr pidl, FILE_ATTRIBUTE dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, SHGFI uFlags);

        /// <summary>
        /// Allocates a new list. The caller frees it with Marshal.FreeCoTaskMem, as
        /// ItemIdentifierCollection.Free does.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr ILCombine(IntPtr pidl1, IntPtr pidl2);

        [DllImport("shell32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ILIsEqual(IntPtr pidl1, IntPtr pidl2);

        /// <summary>
        /// The pidl is needed when the STRRET holds an offset into it; a returned OLE string is
        /// freed by the call.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "StrRetToBufW")]
        public static extern int StrRetToBuf(IntPtr pstr, IntPtr pidl, StringBuilder pszBuf, int cchBuf);

        [DllImport("comctl32.dll")]
        public static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, ILD flags);

        /// <summary>
        /// Releases an icon from ImageList_GetIcon once it has been copied; each handle is
        /// destroyed once.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}
