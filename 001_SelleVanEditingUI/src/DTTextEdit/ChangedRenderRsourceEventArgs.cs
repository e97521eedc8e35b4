using System;

namespace DTTextEdit
{
    /// <summary>
    /// Notice that a rendering resource changed.
    /// </summary>
    class ChangedRenderRsourceEventArgs : EventArgs
    {
    }
}
