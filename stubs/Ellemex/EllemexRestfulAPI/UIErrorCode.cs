// Stand-in for the AI service client's UIErrorCode: the errors the UI tells apart.

namespace EllemexRestfulAPI.NET.UIError
{
    public enum UIErrorCode
    {
        Unknown,
        UnAuthorized,
        TaskApiDeprecated,
        HttpServerBusy,
        HttpServerUnderMaintenance,
    }
}
