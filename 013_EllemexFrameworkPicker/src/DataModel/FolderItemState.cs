using System;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// Loading state of a folder's children. Ready is the default, so a new folder can be populated.
    /// </summary>
    public enum FolderItemState
    {
        Ready = 0,
        Populating,
        Aborted,
        Invalid
    }
}
