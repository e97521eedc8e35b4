using System;

namespace DTTextEdit
{
    /// <summary>
    /// Notice that the document was updated.
    /// </summary>
    public class DocumentUpdateEventArgs : EventArgs
    {
    }
}
