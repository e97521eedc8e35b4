// Stand-in for the AI service client's ExecutionStep: the step a task is in.

namespace EllemexRestfulAPI.NET.AI.Executer
{
    public enum ExecutionStep
    {
        Prepare,
        Upload,
    }
}
