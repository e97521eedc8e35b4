using System;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// Loading state of a folder's children. A new folder starts Invalid, not populated yet, so it
    /// shows as expandable; populating ends in Ready.
    /// </summary>
    public enum FolderItemState
    {
        Invalid = 0,
        Ready,
        Populating,
        Aborted
    }
}
