// Stand-in for the AI service client's SubtitleTaskGenerator: the parameters of one speech-to-subtitle task (client, token, audio, languages).

namespace EllemexRestfulAPI.NET.AI.Task.Generator
{
    public class SubtitleTaskGenerator
    {
        public SubtitleTaskGenerator(string clientId, string token, string audioFormat, string language, string translateLanguage,
            int channel, int audioRate, int durationMs, string title, string description, object options)
        {
            ClientId = clientId;
            Token = token;
            AudioFormat = audioFormat;
            Language = language;
            TranslateLanguage = translateLanguage;
            AudioRate = audioRate;
            DurationMs = durationMs;
        }

        public string ClientId { get; private set; }

        public string Token { get; private set; }

        public string AudioFormat { get; private set; }

        public string Language { get; private set; }

        public string TranslateLanguage { get; private set; }

        public int AudioRate { get; private set; }

        public int DurationMs { get; private set; }
    }
}
