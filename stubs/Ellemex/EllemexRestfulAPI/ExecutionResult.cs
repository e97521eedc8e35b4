// Stand-in for the AI service client's ExecutionResult: how a task ended and in which step.

namespace EllemexRestfulAPI.NET.AI.Executer
{
    public class ExecutionResult
    {
        public ExecutionResultType ResultType { get; set; }

        public ExecutionStep Step { get; set; }

        public bool IsSuccessful
        {
            get { return ResultType == ExecutionResultType.Succeeded; }
        }
    }
}
