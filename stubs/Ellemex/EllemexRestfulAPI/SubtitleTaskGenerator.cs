// Stand-in for the AI service client's SubtitleTaskGenerator: one speech-to-subtitle task; keeps its token (the other parameters are for the absent service).

namespace EllemexRestfulAPI.NET.AI.Task.Generator
{
    public class SubtitleTaskGenerator
    {
        public SubtitleTaskGenerator(string clientId, string token, string audioFormat, string language, string translateLanguage,
            int channel, int audioRate, int durationMs, string title, string description, object options)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }
}
