using System;

namespace DTTextEdit
{
    /// <summary>
    /// A progress notice: its start or its completion.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(ProgressState state)
        {
            State = state;
        }

        public ProgressState State { get; private set; }
    }
}
