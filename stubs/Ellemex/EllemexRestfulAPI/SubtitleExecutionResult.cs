// Stand-in for the AI service client's SubtitleExecutionResult: the outcome of a subtitle task, its lines or its errors.

using System.Collections.Generic;

namespace EllemexRestfulAPI.NET.AI.Executer
{
    public class SubtitleExecutionResult : ExecutionResult
    {
        public SubtitleExecutionResult()
        {
            SubtitleInfoList = new List<SubtitleInfo>();
        }

        public List<SubtitleInfo> SubtitleInfoList { get; private set; }

        public AITaskError? InnerAITaskError { get; set; }

        public EngineError EngineError { get; set; }

        public bool HasDeprecatedApi { get; set; }
    }
}
