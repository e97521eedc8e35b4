// Stand-in for the licence system's answer after showing its messages: restart the run, or the licence is missing.
namespace Ellemex.License
{
    public enum DisplayMessagesResult
    {
        RestartTranscoding,
        MissingLicense,
    }
}
