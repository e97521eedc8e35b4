using System;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// Raises StopEvent when the picker closes, so folders end their scans and stop watching.
    /// </summary>
    public interface IPickerStopper
    {
        event StopEventHandler StopEvent;
    }
}
