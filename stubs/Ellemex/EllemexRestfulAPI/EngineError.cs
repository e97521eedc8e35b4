// Stand-in for the AI service client's EngineError: an error the recognition engine returned (its code and text).

namespace EllemexRestfulAPI.NET.AI.Executer
{
    public struct EngineError
    {
        public string Code;

        public string Error;
    }
}
