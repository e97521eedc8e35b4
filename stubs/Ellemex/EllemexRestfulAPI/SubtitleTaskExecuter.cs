// Stand-in for the AI service client's SubtitleTaskExecuter: runs a speech-to-subtitle task. The speech service is not installed:
// a task without a token is refused as unauthorized, any other ends as "service unavailable"; a cancelled task ends as cancelled.

using System;
using System.Threading.Tasks;
using EllemexRestfulAPI.NET.AI.Task;
using EllemexRestfulAPI.NET.AI.Task.Generator;
using EllemexRestfulAPI.NET.NativeLayer;

namespace EllemexRestfulAPI.NET.AI.Executer
{
    public class SubtitleTaskExecuter
    {
        private readonly SubtitleTaskGenerator _generator;
        private bool _canceled;

        public SubtitleTaskExecuter(SubtitleTaskGenerator generator, string audioPath, string uploadUrl, string audioDir)
        {
            _generator = generator;
        }

        public event EventHandler<ExecuterEventArgs> OnProgressChanged;

        public event EventHandler<TaskStatusEventArgs> OnTaskStatusChanged;

        public System.Threading.Tasks.Task<ExecutionResult> RunAsync()
        {
            SubtitleExecutionResult result = new SubtitleExecutionResult { Step = ExecutionStep.Prepare };
            if (_canceled)
            {
                result.ResultType = ExecutionResultType.Canceled;
            }
            else if (_generator == null || string.IsNullOrEmpty(_generator.Token))
            {
                result.ResultType = ExecutionResultType.Failed;
                result.InnerAITaskError = new AITaskError(AINativeWrapper.ErrorType.Unauthorized);
            }
            else
            {
                result.ResultType = ExecutionResultType.Failed;
                result.InnerAITaskError = new AITaskError(AINativeWrapper.ErrorType.ServiceUnavailable);
            }
            return System.Threading.Tasks.Task.FromResult<ExecutionResult>(result);
        }

        public void PrepareForRetry()
        {
            _canceled = false;
        }

        public void Cancel()
        {
            _canceled = true;
        }
    }
}
