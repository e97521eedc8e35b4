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

        public static void DebugFormat(string format, params object[] args)
        {
            Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args), "Debug");
        }

        public static void Error(object message)
        {
            Trace.WriteLine(message, "Error");
        }

        public static void Warn(object message)
        {
            Trace.WriteLine(message, "Warning");
        }
    }
}
