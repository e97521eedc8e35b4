// Stand-in for the AI service client's ExecuterEventArgs: progress of a task step.

using System;

namespace EllemexRestfulAPI.NET.AI.Executer
{
    public class ExecuterEventArgs : EventArgs
    {
        public ExecutionStep ExecutionStep { get; private set; }

        public ProgressSection ProgressSection { get; private set; }
    }
}
