// Stand-in for the AI service client's ExecutionResultType: how a task ended.

namespace EllemexRestfulAPI.NET.AI.Executer
{
    public enum ExecutionResultType
    {
        Succeeded,
        Failed,
        Canceled,
    }
}
