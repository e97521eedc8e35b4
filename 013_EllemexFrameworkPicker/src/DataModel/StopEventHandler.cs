using System;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// Handler of IPickerStopper.StopEvent.
    /// </summary>
    public delegate void StopEventHandler();
}
