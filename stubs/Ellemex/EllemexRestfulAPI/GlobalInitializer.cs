// Stand-in for the AI service client's GlobalInitializer: keeps the configuration the client was initialized with.

using EllemexRestfulAPI.NET.NativeLayer;

namespace EllemexRestfulAPI.NET
{
    public static class GlobalInitializer
    {
        private static AINativeWrapper.GLOBALCONFIG _currentConfig = new AINativeWrapper.GLOBALCONFIG { AIBaseAddress = string.Empty };

        public static AINativeWrapper.GLOBALCONFIG CurrentConfig
        {
            get { return _currentConfig; }
        }

        public static void Initialize(AINativeWrapper.GLOBALCONFIG config)
        {
            if (config.AIBaseAddress == null)
            {
                config.AIBaseAddress = string.Empty;
            }
            _currentConfig = config;
        }
    }
}
