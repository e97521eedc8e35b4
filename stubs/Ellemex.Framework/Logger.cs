// Stand-in for the Ellemex framework toolkit's logger: writes each message to System.Diagnostics.Trace.
using System.Diagnostics;

namespace Ellemex.Framework.Toolkit
{
    public static class Logger
    {
        public static void Debug(object message)
        {
            Trace.WriteLine(message, "Debug");
        }
    }
}
