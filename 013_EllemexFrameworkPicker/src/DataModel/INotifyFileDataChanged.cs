using System;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// A folder that reports children added, deleted or renamed after it was populated.
    /// </summary>
    public interface INotifyFileDataChanged
    {
        event EventHandler<FileDataChangedEventArgs> DataChanged;
    }
}
