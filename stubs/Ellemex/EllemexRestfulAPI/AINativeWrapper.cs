// Stand-in for the AI service's native layer AINativeWrapper: its global configuration and error kinds.

namespace EllemexRestfulAPI.NET.NativeLayer
{
    public static class AINativeWrapper
    {
        public enum ErrorType
        {
            NetworkRequestFailed,
            Unauthorized,
            ServiceUnavailable,
        }

        public class GLOBALCONFIG
        {
            public string LogFolder { get; set; }

            public bool UseTestService { get; set; }

            public bool AutoDetectService { get; set; }

            /// <summary>
            /// Base address of the AI service; none is configured, as the service is not installed.
            /// </summary>
            public string AIBaseAddress { get; set; }
        }
    }
}
