// Stand-in for the AI service client's DefaultTaskResult: the server's progress of a task in percent.

namespace EllemexRestfulAPI.NET.AI.Task
{
    public class DefaultTaskResult
    {
        public int Progress { get; set; }
    }
}
