using System;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// What happened to a child of a watched folder.
    /// </summary>
    public enum FileDataChangedReason
    {
        Added,
        Deleted,
        Renamed
    }
}
