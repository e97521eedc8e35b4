// Stand-in for the AI service client's SubtitleInfo: one recognized subtitle line (times in milliseconds).

namespace EllemexRestfulAPI.NET.AI.Executer
{
    public class SubtitleInfo
    {
        public long Begin_Time { get; set; }

        public long End_Time { get; set; }

        public string Subtitle { get; set; }

        public string Translate { get; set; }
    }
}
