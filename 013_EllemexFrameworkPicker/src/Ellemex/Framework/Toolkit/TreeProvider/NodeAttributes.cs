using System;

namespace Ellemex.Framework.Toolkit.TreeProvider
{
    /// <summary>
    /// Attribute flags of a tree node: the file attributes of the item, plus the kind of drive when
    /// the item is the root of a drive.
    /// </summary>
    [Flags]
    public enum NodeAttributes
    {
        None = 0,
        Archive = 0x0001,
        Compressed = 0x0002,
        Encrypted = 0x0004,
        Hidden = 0x0008,
        ReadOnly = 0x0010,
        System = 0x0020,
        Folder = 0x0040,
        Disk = 0x0080,
        Network = 0x0100,
        CDROM = 0x0200
    }
}
