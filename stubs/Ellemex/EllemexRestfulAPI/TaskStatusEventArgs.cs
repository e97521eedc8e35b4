// Stand-in for the AI service client's TaskStatusEventArgs: the server reported a task status.

using System;

namespace EllemexRestfulAPI.NET.AI.Task
{
    public class TaskStatusEventArgs : EventArgs
    {
        public DefaultTaskResult DefaultTaskResult { get; private set; }
    }
}
