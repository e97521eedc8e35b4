// Stand-in for the licence system's advertising session: without a licence it shows nothing and answers that the licence is missing.
using System;

namespace Ellemex.License
{
    public class AdvertisingSessionWrapper : IDisposable
    {
        public AdvertisingSessionWrapper(EllemexAdverSessionMode mode)
        {
        }

        /// <summary>No licence is installed: MissingLicense.</summary>
        public DisplayMessagesResult DisplayMessages(string message)
        {
            return DisplayMessagesResult.MissingLicense;
        }

        public void Dispose()
        {
        }
    }
}
